// Stand-in for the libcurl .NET binding (SeasideResearch.LibCurlNet): an easy handle.
// Perform makes the request with the framework's WebRequest/HttpWebRequest and hands the body to
// the write function in chunks, as libcurl does: with the user object set as CURLOPT_FILE, and a
// transfer that stops with CURLE_WRITE_ERROR when the function returns less than it was given.
// As in libcurl, an HTTP error status is not a failure (its body is delivered and the result is
// CURLE_OK), redirects are not followed, and no User-Agent is sent. Options the stand-in does not
// carry out are refused with CURLE_UNKNOWN_OPTION and have no effect on the request.
using System;
using System.IO;
using System.Net;
using System.Net.Security;

namespace SeasideResearch.LibCurlNet
{
    public class Easy
    {
        public delegate int WriteFunction(byte[] buf, int size, int nmemb, object extraData);

        private const int ChunkSize = 16384;

        private string url;
        private WriteFunction writeFunction;
        private object writeData;
        private bool verifyPeer = true;

        public CURLcode SetOpt(CURLoption option, object parameter)
        {
            switch (option)
            {
                case CURLoption.CURLOPT_URL:
                    if (parameter != null && !(parameter is string))
                        return CURLcode.CURLE_BAD_FUNCTION_ARGUMENT;
                    url = (string)parameter;
                    return CURLcode.CURLE_OK;

                case CURLoption.CURLOPT_WRITEFUNCTION:
                    if (parameter != null && !(parameter is WriteFunction))
                        return CURLcode.CURLE_BAD_FUNCTION_ARGUMENT;
                    writeFunction = (WriteFunction)parameter;
                    return CURLcode.CURLE_OK;

                case CURLoption.CURLOPT_FILE:
                    writeData = parameter;
                    return CURLcode.CURLE_OK;

                case CURLoption.CURLOPT_SSL_VERIFYPEER:
                    if (parameter is bool)
                        verifyPeer = (bool)parameter;
                    else if (parameter is int)
                        verifyPeer = (int)parameter != 0;
                    else
                        return CURLcode.CURLE_BAD_FUNCTION_ARGUMENT;
                    return CURLcode.CURLE_OK;

                default:
                    return CURLcode.CURLE_UNKNOWN_OPTION;
            }
        }

        public CURLcode Perform()
        {
            Uri uri;
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out uri))
                return CURLcode.CURLE_URL_MALFORMAT;

            WebRequest request;
            try
            {
                request = WebRequest.Create(uri);
            }
            catch (NotSupportedException)
            {
                return CURLcode.CURLE_UNSUPPORTED_PROTOCOL;
            }

            HttpWebRequest httpRequest = request as HttpWebRequest;
            if (httpRequest != null)
            {
                httpRequest.AllowAutoRedirect = false;
                if (!verifyPeer)
                    httpRequest.ServerCertificateValidationCallback = AcceptAnyCertificate;
            }

            WebResponse response;
            try
            {
                response = request.GetResponse();
            }
            catch (WebException e)
            {
                // An HTTP error status still carries a response whose body is delivered.
                if (e.Status != WebExceptionStatus.ProtocolError || e.Response == null)
                    return CodeFor(e.Status);
                response = e.Response;
            }

            using (response)
            {
                try
                {
                    return Deliver(response.GetResponseStream());
                }
                catch (IOException)
                {
                    return CURLcode.CURLE_RECV_ERROR;
                }
                catch (WebException e)
                {
                    return CodeFor(e.Status);
                }
            }
        }

        public void Cleanup()
        {
            url = null;
            writeFunction = null;
            writeData = null;
            verifyPeer = true;
        }

        private CURLcode Deliver(Stream body)
        {
            byte[] buffer = new byte[ChunkSize];
            int read;
            while ((read = body.Read(buffer, 0, buffer.Length)) > 0)
            {
                byte[] chunk = buffer;
                if (read < buffer.Length)
                {
                    chunk = new byte[read];
                    Array.Copy(buffer, chunk, read);
                }

                if (writeFunction == null)
                {
                    // libcurl's default write goes to standard output.
                    using (Stream stdout = Console.OpenStandardOutput())
                        stdout.Write(chunk, 0, read);
                }
                else if (writeFunction(chunk, 1, read, writeData) != read)
                {
                    return CURLcode.CURLE_WRITE_ERROR;
                }
            }
            return CURLcode.CURLE_OK;
        }

        private static bool AcceptAnyCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
            System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors errors)
        {
            return true;
        }

        private static CURLcode CodeFor(WebExceptionStatus status)
        {
            switch (status)
            {
                case WebExceptionStatus.NameResolutionFailure:
                case WebExceptionStatus.ProxyNameResolutionFailure:
                    return CURLcode.CURLE_COULDNT_RESOLVE_HOST;
                case WebExceptionStatus.ConnectFailure:
                    return CURLcode.CURLE_COULDNT_CONNECT;
                case WebExceptionStatus.Timeout:
                    return CURLcode.CURLE_OPERATION_TIMEOUTED;
                case WebExceptionStatus.TrustFailure:
                    return CURLcode.CURLE_SSL_CACERT;
                case WebExceptionStatus.SecureChannelFailure:
                    return CURLcode.CURLE_SSL_CONNECT_ERROR;
                default:
                    return CURLcode.CURLE_RECV_ERROR;
            }
        }
    }
}
