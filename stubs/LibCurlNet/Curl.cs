// Stand-in for the libcurl .NET binding (SeasideResearch.LibCurlNet): global setup, option and
// result codes. The numbers are libcurl's public ones.
namespace SeasideResearch.LibCurlNet
{
    public enum CURLinitFlag
    {
        CURL_GLOBAL_NOTHING = 0,
        CURL_GLOBAL_SSL = 1,
        CURL_GLOBAL_WIN32 = 2,
        CURL_GLOBAL_ALL = 3
    }

    public enum CURLoption
    {
        CURLOPT_SSL_VERIFYPEER = 64,
        CURLOPT_FILE = 10001,
        CURLOPT_URL = 10002,
        CURLOPT_WRITEFUNCTION = 20011
    }

    public enum CURLcode
    {
        CURLE_OK = 0,
        CURLE_UNSUPPORTED_PROTOCOL = 1,
        CURLE_FAILED_INIT = 2,
        CURLE_URL_MALFORMAT = 3,
        CURLE_COULDNT_RESOLVE_HOST = 6,
        CURLE_COULDNT_CONNECT = 7,
        CURLE_WRITE_ERROR = 23,
        CURLE_OPERATION_TIMEOUTED = 28,
        CURLE_SSL_CONNECT_ERROR = 35,
        CURLE_BAD_FUNCTION_ARGUMENT = 43,
        CURLE_UNKNOWN_OPTION = 48,
        CURLE_RECV_ERROR = 56,
        CURLE_SSL_CACERT = 60
    }

    public sealed class Curl
    {
        private Curl()
        {
        }

        /// <summary>
        /// The framework's HTTP stack needs no global setup, so this only reports success.
        /// </summary>
        public static CURLcode GlobalInit(int flags)
        {
            return CURLcode.CURLE_OK;
        }
    }
}
