/*
 * Talks to a remote music store over two channels and turns its XML replies into objects.
 * Device-linking and purchase calls go through libcurl in FetchServiceXml, and catalog search,
 * top-list and lookup calls go through HttpWebRequest in FetchXml; both feed LoadResponseXML. The
 * linking calls form a chain through their data: GetAuthLink returns a pre-link code, PollForLink
 * and Acknowledge take that code, and PollForLink's device service token is what Purchase needs.
 * Replies whose statusCode is not SUCCESS become ResponseErrorException. Catalog replies are
 * parsed into Album, Artist and Track items, which SearchResults collects along with the paging
 * statistics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using System.Xml.XPath;
using LanviRo.Desktop.Themes;
using SeasideResearch.LibCurlNet;
using ThemeManagerInstance=LanviRo.Desktop.Themes.ThemeManager;

namespace LanviRo.Infrastructure.Themes
{
    /// <summary>
    /// All members are static and nothing here writes to the URL constants, ClientData,
    /// DeliveryRestrictionMap or PurchaseArgTemplate after they are initialized, so calls share no
    /// changing state apart from what the network returns.
    /// </summary>
    public static class ThemeManager
    {

        #region URLs

        /// <summary>
        /// Placeholder numbers run across the templates that get joined: LinkTemplate uses {0} for
        /// the service path, {1} for dtid and {2} for the device ID, while PreLinkArgTemplate and
        /// PurchaseArgTemplate continue from {3}. That is why an appended template can't restart at
        /// {0}.
        /// </summary>
        private const string

            /// <summary>
            /// Redirect the user to this URL, with the 
            /// user filled-in PLC, to complete the linking process.
            /// At the end of the process, after the user is redirected
            /// to Amazon's "success" URL, the user will need to click
            /// the LanviRo.exe client's "return to device" or similar, in
            /// order for the client to resume the linking process.
            /// </summary>
            UserLinkTemplate = "http://www.amazon.com/gp/dmusic/partner/registration/signin?plc={0}",


            /// <summary>
            /// Use this format, instead of UserLinkTemplate, in order to
            /// optionally have the user's linking process start by showing
            /// the purchase page for the given ASIN, followed by the "success"
            /// page after the user purchases the album (assuming the user is
            /// not already linked with Amazon MP3).  Note that this URL pattern
            /// must be concatenated with UserLinkTemplate, too.
            /// </summary>
            UserLinkArgs = "&asin={1}",

            /// <summary>
            /// The application ID.
            /// </summary>
            dtid = "YOUR_DEVICE_TYPE_ID",

            /// <summary>
            /// The path of the link webservice for getting a PLC.
            /// </summary>
            PreLinkPath = "cdp/link/GetPrelinkCode",

            /// <summary>
            /// Uses HTTPS, with a version ("1"), 
            /// firmware version (i.e. "5.0.10"),
            /// an application token, and unique 
            /// device ID to authenticate the calling application.
            /// </summary>
            LinkTemplate = "https://atv-ext.amazon.com/{0}?" +
                           "version=1" +
                           "&firmware=defaultFirmwareVersion" +
                           "&deviceTypeID={1}" +
                           "&deviceID={2}" +
                           "&format=xml",

            /// <summary>
            /// Poll this URL repeatedly until we get back a
            /// device service token.
            /// </summary>
            PollForLinkPath = "cdp/link/PollForLink",

            /// <summary>
            /// Additional arguments for the PollForLink or AckLink URL.
            /// </summary>
            PreLinkArgTemplate = "&prelinkCode={3}",

            /// <summary>
            /// Acknowledge the link, using these URL pattern parameters.
            /// </summary>
            AckLinkPath = "/cdp/link/AckLink",

            /// <summary>
            /// The path for the Purchase webservice.
            /// </summary>
            PurchasePath = "/cdp/library/Purchase";
        #endregion

        #region Xml fetching
        /// <summary>
        /// Get the Xml document for the specified URI.
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        private static XmlDocument FetchXml(Uri uri)
        {
            // Used only by the catalog endpoints (Search, TopItem, TopArtists, LookupAlbum).
            // Unlike FetchServiceXml, this path sends no ClientData option and goes through the
            // .NET HTTP stack instead of libcurl.
            HttpWebRequest rqst = (HttpWebRequest)HttpWebRequest.Create(uri);
            rqst.UserAgent = "";

            // GetResponse throws WebException for HTTP error statuses, so only a successful body
            // reaches the parser. LoadResponseXML disposes the stream through its StreamReader.
            HttpWebResponse rspn = (HttpWebResponse)rqst.GetResponse();
            Stream responseStream = rspn.GetResponseStream();
            return LoadResponseXML(responseStream);
        }

        /// <summary>
        /// libcurl write callback, called once per received chunk. The chunk holds size * nmemb
        /// bytes, for example 1 * 512 = 512, and those bytes are appended to the MemoryStream that
        /// FetchServiceXml registered as extraData.
        /// </summary>
        private static int OnWriteData(byte[] buf, int size, int nmemb, object extraData)
        {
            MemoryStream memStream = extraData as MemoryStream;
            // extraData is whatever object was passed with CURLOPT_FILE. If it isn't a
            // MemoryStream, the chunk is dropped, but the call still reports success.
            if (memStream != null) {
                memStream.Write(buf, 0, size * nmemb);
            }
            
            // libcurl treats a return value smaller than the chunk size as a write error and
            // aborts the transfer, so the full count is returned.
            return size * nmemb;
        }

        /// <summary>
        /// Only its Base64 form is used, and FetchServiceXml sends that with each service request.
        /// </summary>
        private static readonly byte[] ClientData = Encoding.UTF8.GetBytes("CLIENT_DATA_PLACEHOLDER");

        /// <summary>
        /// Cast from an integer so it can go to SetOpt alongside the named CURLoption members.
        /// </summary>
        private const CURLoption ClientDataOption = (CURLoption)10186;

        /// <summary>
        /// Thrown when a response body can't be read or isn't well-formed XML. LoadResponseXML
        /// wraps the original IOException or XmlException as the inner exception.
        /// </summary>
        [Serializable]
        public class InvalidResponseException : Exception
        {
            public InvalidResponseException()
            {
            }

            public InvalidResponseException(string message) : base(message)
            {
            }

            public InvalidResponseException(string message, Exception innerException) : base(message, innerException)
            {
            }

            /// <summary>
            /// Serialization constructor, needed for [Serializable] exception types.
            /// </summary>
            protected InvalidResponseException(SerializationInfo info, StreamingContext context) : base(info, context)
            {
            }
        }

        /// <summary>
        /// Thrown by the linking and purchase calls when statusCode is missing or isn't SUCCESS.
        /// The message is built from the response's error element when MakeWith can find one.
        /// </summary>
        [Serializable]
        public class ResponseErrorException : Exception
        {
            public ResponseErrorException()
                : base("Unknown error")
            {
            }

            /// <summary>
            /// Example: code "E42" with error "Bad code" gives the message "Error E42: Bad code",
            /// and Code keeps "E42".
            /// </summary>
            public ResponseErrorException(string code, string error)
                : base(String.Format("Error {0}: {1}", code, error))
            {
                Code = code;
            }

            public ResponseErrorException(string message) : base(message)
            {
            }

            public ResponseErrorException(string message, Exception innerException) : base(message, innerException)
            {
            }

            protected ResponseErrorException(SerializationInfo info, StreamingContext context) : base(info, context)
            {
            }

            /// <summary>
            /// Reads the error details from a failed service response. It takes the same namespace
            /// resolver the caller built, so the "x" prefix matches the response's default
            /// namespace.
            /// </summary>
            public static ResponseErrorException MakeWith(IXPathNavigable xmlDoc, IXmlNamespaceResolver rsvr)
            {
                XPathNavigator nvgr = xmlDoc.CreateNavigator();
                XPathNavigator errorNode = nvgr.SelectSingleNode("//x:error", rsvr);
                if (errorNode != null)
                {
                    XPathNavigator codeNode = errorNode.SelectSingleNode("//x:code", rsvr);
                    XPathNavigator messageNode = errorNode.SelectSingleNode("//x:message", rsvr);
                    // Both code and message must be present. With only one of them, the generic
                    // "Unknown error" exception is returned instead.
                    if (codeNode != null && messageNode != null)
                    {
                        // InnerXml is used, so any markup inside these elements stays in the text
                        // instead of being flattened.
                        return new ResponseErrorException(codeNode.InnerXml, messageNode.InnerXml);
                    }
                }
                // Code stays null on this path, so callers that check Code must allow for null.
                return new ResponseErrorException();
            }

            public string Code { get; private set; }
        }


        /// <summary>
        /// A missing required token from an otherwise successful response.
        /// </summary>
        [Serializable]
        public class MissingTokenException : Exception
        {
            /// <summary>
            /// Thrown when statusCode says SUCCESS but an element the caller needs is absent or
            /// empty.
            /// </summary>
            public MissingTokenException()
            {
            }

            public MissingTokenException(string message) : base(message)
            {
            }

            public MissingTokenException(string message, Exception innerException) : base(message, innerException)
            {
            }

            protected MissingTokenException(SerializationInfo info, StreamingContext context) : base(info, context)
            {
            }
        }

        /// <summary>
        /// Make the web service request.
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        private static XmlDocument FetchServiceXml(Uri uri)
        {
            // A new libcurl handle is made and cleaned up on every call, so no connection state
            // carries over between requests. The whole response body is buffered in memory before
            // parsing.
            Easy easy = new Easy();
            Easy.WriteFunction stuff = new Easy.WriteFunction(OnWriteData);
            MemoryStream memStream = new MemoryStream();

            // AbsoluteUri gives the escaped form of the URI, so characters that Uri escaped reach
            // libcurl that way.
            easy.SetOpt(CURLoption.CURLOPT_URL, uri.AbsoluteUri);
            easy.SetOpt(CURLoption.CURLOPT_WRITEFUNCTION, stuff);
            // Whatever is set as CURLOPT_FILE is handed to OnWriteData as extraData, which ties
            // the callback to this particular memStream.
            easy.SetOpt(CURLoption.CURLOPT_FILE, memStream);

            // Verify the server's certificate
            easy.SetOpt(CURLoption.CURLOPT_SSL_VERIFYPEER, true);

            string karg = Convert.ToBase64String(ClientData);
            // The option is set on every service request, including Acknowledge and Purchase.
            easy.SetOpt(ClientDataOption, karg);

            // Perform blocks until the transfer ends. Cleanup runs before the result is checked,
            // so the handle is released on both the success and the failure path that returns
            // here.
            CURLcode rslt = easy.Perform();
            easy.Cleanup();

            if (rslt != CURLcode.CURLE_OK)
            {
                // Only transport-level failures land here. An HTTP error page still comes back
                // CURLE_OK and goes on to XML parsing and the statusCode check.
                throw new WebException(String.Format("HTTP request failed: {0}", rslt.ToString()));
            }

            // The writes left the position at the end of the stream, so it has to be rewound or
            // the reader would see an empty body.
            memStream.Seek(0, SeekOrigin.Begin);
            return LoadResponseXML(memStream);
        }

        private static XmlDocument LoadResponseXML(Stream responseStream)
        {
            // The using block disposes the reader, which also closes the response stream passed
            // in, so callers must not read that stream afterward.
            using (StreamReader stmReader = new StreamReader(responseStream, Encoding.UTF8))
            {
                try
                {
                    string response = stmReader.ReadToEnd();
                    // Removes literal empty default-namespace declarations. Child elements then
                    // inherit the root's namespace, and the single "x" prefix from
                    // GetNamespaceManager can find them with one XPath.
                    response = response.Replace("xmlns=\"\"", string.Empty);
                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver, external DTDs and entities named in the response are not
                    // fetched while loading.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(response);
                    return xmlDoc;
                }
                catch (IOException ex)
                {
                    // I/O and XML errors both come out as InvalidResponseException, so callers
                    // only need to catch that one type for an unreadable body.
                    throw new InvalidResponseException("Unable to read response!", ex);
                }
                catch (XmlException ex)
                {
                    throw new InvalidResponseException("Unable to read response!", ex);
                }
            }
        }

        #endregion

        #region API

        /// <summary>
        /// Get the linking URL, redirected to by Amazon upon linking, to
        /// be shown to the user of the device.  Also gets a PLC (Pre-Link
        /// Code) and an optional ASIN, to tell the linking service to
        /// direct the user to a certain album purchase page.
        /// </summary>
        /// <param name="did"></param>
        /// <param name="asin"></param>
        /// <param name="plc"></param>
        /// <returns></returns>
        public static string GetAuthLink(string did, string asin, out string plc)
        {
            // Example: with did "D1", this gives the link service URL for the GetPrelinkCode path,
            // ending with "&deviceID=D1&format=xml". The device ID goes in as it is, without URL
            // encoding.
            string uriStr = string.Format(LinkTemplate, PreLinkPath, dtid, did);
            XmlDocument xmlResult = FetchServiceXml(new Uri(uriStr));

            XmlNamespaceManager xmlns = GetNamespaceManager(xmlResult);
            // When the status check passes but the expected elements are missing, the result is
            // MissingTokenException. When the status itself fails, the result is
            // ResponseErrorException.
            if (IsSuccessfulResponse(xmlResult, xmlns))
            {
                XmlNode linkingNode = xmlResult.SelectSingleNode("//x:prelinkSuccess", xmlns);
                if (linkingNode != null)
                {
                    XmlNode nodePlc = linkingNode.SelectSingleNode("//x:prelinkCode", xmlns);
                    // An empty prelinkCode counts the same as a missing one. plc is assigned only
                    // on this path, and every other path throws.
                    if (nodePlc != null && !string.IsNullOrEmpty(nodePlc.InnerText))
                    {
                        plc = nodePlc.InnerText;
                        if (!string.IsNullOrEmpty(asin))
                        {
                            // Example: plc "P7" and asin "B01" fill {0} and {1} of the joined
                            // templates, which appends "?plc=P7&asin=B01" to the sign-in page. A
                            // null or empty asin drops the asin argument.
                            return string.Format(UserLinkTemplate + UserLinkArgs, plc, asin);
                        }
                        return string.Format(UserLinkTemplate, plc);
                    }
                }
                throw new MissingTokenException();
            }
            throw ResponseErrorException.MakeWith(xmlResult, xmlns);
        }

        /// <summary>
        /// Poll for the device service token.
        /// </summary>
        /// <param name="did">The device ID</param>
        /// <param name="plc">The pre-link code</param>
        /// <returns>A non-null device service token, or null.</returns>
        public static string PollForLink(string did, string plc)
        {
            // PreLinkArgTemplate adds plc as {3}, so this has to be the code returned by
            // GetAuthLink's out parameter.
            string uriStr = string.Format(LinkTemplate + PreLinkArgTemplate, PollForLinkPath, dtid, did, plc);
            XmlDocument xmlResult = FetchServiceXml(new Uri(uriStr));
            XmlNamespaceManager xmlns = GetNamespaceManager(xmlResult);
            if (IsSuccessfulResponse(xmlResult, xmlns))
            {
                XmlNode linkingNode = xmlResult.SelectSingleNode("//x:deviceLinkStatus", xmlns);
                if (linkingNode != null)
                {
                    XmlNode link = linkingNode.SelectSingleNode("//x:linkStatus", xmlns);
                    if (link != null && !string.IsNullOrEmpty(link.InnerText))
                    {
                        // The comparison with "linked" is case-sensitive.
                        if (link.InnerText.Equals("linked"))
                        {

                            // We can authenticate access.
                            XmlNode nodeDst = linkingNode.SelectSingleNode("//x:deviceServiceToken", xmlns);
                            if (nodeDst != null && !string.IsNullOrEmpty(nodeDst.InnerText))
                            {
                                // The token returned here is the dst argument that Purchase
                                // expects.
                                return nodeDst.InnerText;
                            }
                        }
                        // Null means not linked yet, or linked with no token in the reply. Callers
                        // can poll again instead of treating it as an error.
                        return null;
                    }
                }
                // Missing deviceLinkStatus or linkStatus is treated as a broken reply, not as "not
                // yet linked".
                throw new MissingTokenException();
            }
            throw ResponseErrorException.MakeWith(xmlResult, xmlns);
        }

        /// <summary>
        /// Acknowledge the link process.
        /// </summary>
        /// <param name="did">The unique device ID</param>
        /// <param name="plc">The pre-link code</param>
        public static void Acknowledge(string did, string plc)
        {
            // Uses the same plc as PollForLink, placed in {3} through PreLinkArgTemplate.
            string uriStr = string.Format(LinkTemplate + PreLinkArgTemplate, AckLinkPath,
                                          dtid, did, plc);
            // The parsed reply is thrown away. Only a transport failure (WebException) or an
            // unreadable body (InvalidResponseException) reaches the caller; a non-SUCCESS status
            // does not.
            FetchServiceXml(new Uri(uriStr));
        }

        private static bool IsSuccessfulResponse(XmlDocument xmlDoc, XmlNamespaceManager nsMgr)
        {
            // Success means the first statusCode element anywhere in the document has inner text
            // SUCCESS, in any letter case. An absent or empty element gives false.
            XmlNode linkingStatus = xmlDoc.SelectSingleNode("//x:statusCode", nsMgr);
            if (linkingStatus != null && !string.IsNullOrEmpty(linkingStatus.InnerXml))
            {
                if (linkingStatus.InnerXml.Equals("SUCCESS", StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        private static XmlNamespaceManager GetNamespaceManager(XmlDocument xmlDoc )
        {
            // The manager shares the document's NameTable, which XmlNamespaceManager requires for
            // lookups against that document.
            XmlNamespaceManager mgr = new XmlNamespaceManager(xmlDoc.NameTable);
            // set the default namespace
            mgr.AddNamespace("x", xmlDoc.DocumentElement.NamespaceURI);
            return mgr;
        }

        /// <summary>
        /// AssociateTag is read once, when the class is first initialized, and stays fixed in this
        /// string afterward. {3} takes the token and {4} the ASIN, after LinkTemplate's {0} to {2}.
        /// </summary>
        private static string PurchaseArgTemplate = "&deviceServiceToken={3}&category=Music&asin={4}&associatedLinkTag=" + AssociateTag;
        /// <summary>
        /// Purchase the given album or track using the device service token
        /// from the PollForLink web service.  Returns an XSPF playlist.
        /// </summary>
        /// <param name="did"></param>
        /// <param name="dst"></param>
        /// <param name="asin"></param>
        /// <returns></returns>
        public static XspfPlaylist Purchase(string did, string dst, string asin)
        {
            // Encoded before formatting so any reserved query characters in the token can't break
            // the query string. did and asin go in unencoded.
            dst = HttpUtility.UrlEncode(dst);
            // Example: PurchasePath fills {0}, dtid {1}, did {2}, the encoded token {3} and asin
            // {4}. The category is fixed to Music.
            string uriStr = string.Format(LinkTemplate + PurchaseArgTemplate, PurchasePath,
                                          dtid, did, dst, asin);
            var xmlResult = FetchServiceXml(new Uri(uriStr));
            XmlNamespaceManager xmlns = GetNamespaceManager(xmlResult);
            // On success, the whole response document becomes the XspfPlaylist through its
            // navigator.
            if (IsSuccessfulResponse(xmlResult, xmlns))
            {
                // convert the Xml result to a playlist
                return new XspfPlaylist(xmlResult.CreateNavigator());
            }
            throw ResponseErrorException.MakeWith(xmlResult, xmlns);
        }

        #endregion

        /// <summary>
        /// Built from one album element of a catalog reply. Every field is optional: a missing
        /// element leaves its property null or at its default.
        /// </summary>
        public class Album : IStoreItem
        {
            /// <summary>
            /// Stays None unless a deliveryRestrictions meta element is present. With None,
            /// CanPurchase depends only on IsReleased.
            /// </summary>
            private DeliveryRestrictionType DeliveryRestrictions;

            /// <summary>
            /// resultIndex is the index attribute from the search result, or 0 when built by
            /// LookupAlbum.
            /// </summary>
            public Album(XPathNavigator nav, uint resultIndex)
            {
                ResultIndex = resultIndex;
                Parse(nav);
            }

            public string ASIN { get; private set; }

            public string Creator { get; private set; }

            public string Title { get; private set; }

            public string Price { get; private set; }

            public Uri LargeImage { get; private set; }

            public Uri Image { get; private set;}

            public DateTime ReleaseDate { get; private set; }

            public string Seller { get; private set; }

            public string Label { get; private set; }

            public string Copyright { get; private set; }

            public uint ResultIndex { get; private set; }

            public IList<Track> TrackList { get; private set; }

            private bool isExplicit;
            /// <summary>
            /// Set only by Parse, from a trailing explicit marker on the title.
            /// </summary>
            public bool IsExplicit { get { return isExplicit; } }

            public bool IsFree
            {
                // Free either through the IsFree restriction flag or through a price that is
                // exactly "FREE". That comparison is case-sensitive, so "free" doesn't count.
                get { return ((DeliveryRestrictions & DeliveryRestrictionType.IsFree) != 0) || ((String.IsNullOrEmpty(Price)) ? false : Price.Equals("FREE")); }
            }

            public bool IsReleased
            {
                // A missing or unparseable release date leaves DateTime.MinValue, which always
                // counts as released.
                get { return ReleaseDate <= DateTime.Now; }
            }

            public bool CanPurchase
            {
                // Example: restrictions "nobuy" set bit 1, so the album can't be bought even after
                // its release date.
                get { return (DeliveryRestrictions & DeliveryRestrictionType.NoBuy) == 0 && IsReleased; }
            }

            public bool CanStream
            {
                get { return (DeliveryRestrictions & DeliveryRestrictionType.NoStream) == 0; }
            }

            private void Parse(XPathNavigator nav)
            {
                // Paths without a leading slash are relative to this album's node. Metadata is
                // told apart by the rel attribute, not by the element name.
                XPathNavigator asinNode = nav.SelectSingleNode("meta[@rel='http://www.amazon.com/dmusic/ASIN']");
                if (asinNode != null)
                {
                    ASIN = asinNode.ToString();
                }
                XPathNavigator creatorNode = nav.SelectSingleNode("creator");
                if (creatorNode != null)
                {
                    Creator =  creatorNode.ToString();
                }
                XPathNavigator titleNode = nav.SelectSingleNode("title");
                if (titleNode != null)
                {
                    Title = titleNode.ToString();
                    // The stored title has the explicit suffix removed, and isExplicit records
                    // whether there was one.
                    Title = StripExplicit(Title, out isExplicit);
                }
                XPathNavigator priceNode = nav.SelectSingleNode("meta[@rel='http://www.amazon.com/dmusic/price']");
                if (priceNode != null)
                {
                    Price = priceNode.ToString();
                }
                XPathNavigator imageNode = nav.SelectSingleNode("meta[@rel='http://www.amazon.com/dmusic/imageThumb']");
                if (imageNode != null)
                {
                    // new Uri throws UriFormatException if the text isn't an absolute URI, which
                    // aborts construction of the whole album.
                    Image = new Uri(imageNode.ToString());
                }
                XPathNavigator bigImageNode = nav.SelectSingleNode("meta[@rel='http://www.amazon.com/dmusic/imageLarge']");
                if (bigImageNode != null)
                {
                    LargeImage = new Uri(bigImageNode.ToString());
                }
                XPathNavigator reldateNode = nav.SelectSingleNode("meta[@rel='http://www.amazon.com/dmusic/originalReleaseDate']");
                if (reldateNode != null)
                {
                    // A date that doesn't parse still yields DateTime.MinValue instead of
                    // throwing.
                    ReleaseDate = GetReleaseDate(reldateNode);
                }
                XPathNavigator sellerNode = nav.SelectSingleNode("meta[@rel='http://www.amazon.com/dmusic/seller']");
                if (sellerNode != null)
                {
                    Seller = sellerNode.ToString();
                }
                XPathNavigator labelNode = nav.SelectSingleNode("meta[@rel='http://www.amazon.com/dmusic/label']");
                if (labelNode != null)
                {
                    Label = labelNode.ToString();
                }
                XPathNavigator copyrightNode = nav.SelectSingleNode("meta[@rel='http://www.amazon.com/dmusic/copyright']");
                if (copyrightNode != null)
                {
                    Copyright = copyrightNode.ToString();
                }
                XPathNavigator delivResNode = nav.SelectSingleNode("meta[@rel='http://www.amazon.com/dmusic/deliveryRestrictions']");
                if (delivResNode != null)
                {
                    DeliveryRestrictions = ParseDeliveryRestructions(delivResNode);
                }
                // ".//trackList" searches only beneath this album's node. With
                // no trackList, or one with no child elements, TrackList stays null rather than
                // empty.
                XPathNavigator trkListNode = nav.SelectSingleNode(".//trackList");
                if (trkListNode != null)
                {
                    var trkIter = trkListNode.SelectChildren(XPathNodeType.Element);
                    if (trkIter.Count == 0)
                    {
                        // didn't find any tracks, so return nothing
                        return;
                    }
                    TrackList = new List<Track>(trkIter.Count);
                    while (trkIter.MoveNext())
                    {
                        // CurrentPosition starts at 1 after the first MoveNext, so tracks get
                        // indexes 1, 2, 3 and so on in document order.
                        TrackList.Add(new Track(trkIter.Current, (uint)trkIter.CurrentPosition));
                    }
                }
            }

            public override string ToString()
            {
                StringBuilder strBuilder = new StringBuilder();
                // ResultIndex and ReleaseDate are always printed. Other fields appear only when
                // set, one per line in this fixed order.
                strBuilder.AppendFormat("ResultIndex: {0}" + Environment.NewLine, ResultIndex);
                if (ASIN != null)
                {
                    strBuilder.AppendFormat("ASIN: {0}" + Environment.NewLine, ASIN);
                }
                if (Creator != null)
                {
                    strBuilder.AppendFormat("Creator: {0}" + Environment.NewLine, Creator);
                }
                if (Title != null)
                {
                    strBuilder.AppendFormat("Title: {0}" + Environment.NewLine, Title);
                }
                if (Price != null)
                {
                    strBuilder.AppendFormat("Price: {0}" + Environment.NewLine, Price);
                }
                if (Image != null)
                {
                    strBuilder.AppendFormat("Image: {0}" + Environment.NewLine, Image);
                }
                strBuilder.AppendFormat("ReleaseDate: {0}" + Environment.NewLine, ReleaseDate);
                if (Label != null)
                {
                    strBuilder.AppendFormat("Label: {0}" + Environment.NewLine, Label);
                }
                return strBuilder.ToString();
            }
        }

        /// <summary>
        /// Built from one artist element. Only the title, stored as Name, and the ASIN meta element
        /// are read.
        /// </summary>
        public class Artist
        {

            public Artist(XPathNavigator nav, uint resultIndex)
            {
                ResultIndex = resultIndex;
                Parse(nav);
            }

            public String Name { get; private set; }
            public String ASIN { get; private set; }

            public uint ResultIndex { get; private set; }

            private void Parse(XPathNavigator nav)
            {
                // A missing title or ASIN leaves that property null.
                XPathNavigator titleNode = nav.SelectSingleNode("title");
                if (titleNode != null)
                {
                    Name = titleNode.ToString();
                }
                XPathNavigator asinNode = nav.SelectSingleNode("meta[@rel='http://www.amazon.com/dmusic/ASIN']");
                if (asinNode != null)
                {
                    ASIN = asinNode.ToString();
                }
            }

            public override string ToString()
            {
                StringBuilder strBuilder = new StringBuilder();
                // Output lines follow the same layout as Album and Track, so
                // SearchResults.ToString can print any of them.
                strBuilder.AppendFormat("ResultIndex: {0}" + Environment.NewLine, ResultIndex);
                if (Name != null)
                {
                    strBuilder.AppendFormat("Name: {0}" + Environment.NewLine, Name);
                }
                if (ASIN != null)
                {
                    strBuilder.AppendFormat("ASIN: {0}" + Environment.NewLine, ASIN);
                }
                return strBuilder.ToString();
            }
        }

        /// <summary>
        /// Built from one track element, either in search results or in an album's trackList. As
        /// with Album, each field is optional and stays null or default when its element is absent.
        /// </summary>
        public class Track : IStoreItem
        {
            private DeliveryRestrictionType DeliveryRestrictions;

            public Track(XPathNavigator nav, uint resultIndex)
            {
                ResultIndex = resultIndex;
                Parse(nav);
            }

            public int SequenceNumber { get; set; }

            public String ASIN { get; private set; }

            public String Creator { get; private set; }

            public String Title { get; private set; }

            public String Price { get; private set; }
 
            public String Album { get; private set; }

            public String AlbumASIN { get; private set; }

            public uint? Duration { get; private set; }

            public uint? AudioBitrate { get; private set; }

            public Uri Image { get; private set; }

            public DateTime ReleaseDate { get; private set; }

            public uint ResultIndex { get; private set; }

            private bool isExplicit;
            /// <summary>
            /// Parse sets this from the title, but it can also be overwritten by callers.
            /// </summary>
            public bool IsExplicit { get { return isExplicit; } set { isExplicit = value; } }

            public bool IsFree
            {
                get { return ((DeliveryRestrictions & DeliveryRestrictionType.IsFree) != 0) || ((String.IsNullOrEmpty(Price)) ? false : Price.Equals("FREE")); }
            }

            public bool IsReleased
            {
                get { return ReleaseDate <= DateTime.Now; }
            }

            public bool CanPurchase
            {
                // All three conditions must hold. Example: a released track with no price counts
                // as album-only, so it can't be bought.
                get { return (DeliveryRestrictions & DeliveryRestrictionType.NoBuy) == 0 && !IsForAlbumOnly && IsReleased; }
            }

            public bool CanStream
            {
                get { return (DeliveryRestrictions & DeliveryRestrictionType.NoStream) == 0; }
            }

            public bool IsForAlbumOnly
            {
                // A null or empty price also marks the track as album-only, even without the
                // AlbumOnly flag.
                get { return ((DeliveryRestrictions & DeliveryRestrictionType.AlbumOnly) != 0) || (String.IsNullOrEmpty(Price)); }
            }

            private void Parse(XPathNavigator nav)
            {
                XPathNavigator asinNode = nav.SelectSingleNode("meta[@rel='http://www.amazon.com/dmusic/ASIN']");
                if (asinNode != null)
                {
                    ASIN = asinNode.ToString();
                }
                XPathNavigator creatorNode = nav.SelectSingleNode("creator");
                if (creatorNode != null)
                {
                    Creator = creatorNode.ToString();
                }
                XPathNavigator titleNode = nav.SelectSingleNode("title");
                if (titleNode != null)
                {
                    Title = StripExplicit(titleNode.ToString(), out isExplicit);
                }
                XPathNavigator priceNode = nav.SelectSingleNode("meta[@rel='http://www.amazon.com/dmusic/price']");
                if (priceNode != null)
                {
                    Price = priceNode.ToString();
                }
                XPathNavigator albumNode = nav.SelectSingleNode("album");
                if (albumNode != null)
                {
                    bool ignoreExplicit;
                    Album = albumNode.ToString();
                    // The album name is stripped of its explicit suffix, but its flag is
                    // discarded, so only the track's own title sets IsExplicit.
                    Album = StripExplicit(Album, out ignoreExplicit);
                }
                XPathNavigator albumAsinNode = nav.SelectSingleNode("meta[@rel='http://www.amazon.com/dmusic/albumASIN']");
                if (albumAsinNode != null)
                {
                    AlbumASIN = albumAsinNode.ToString();
                }
                XPathNavigator durationNode = nav.SelectSingleNode("duration");
                if (durationNode != null)
                {
                    // Convert.ToUInt32 throws FormatException for non-numeric text and
                    // OverflowException for negative values, which aborts the whole track.
                    Duration = Convert.ToUInt32(durationNode.ToString());
                }
                XPathNavigator audioBitrateNode = nav.SelectSingleNode("meta[@rel='http://www.amazon.com/dmusic/audioBitrate']");
                if (audioBitrateNode != null)
                {
                    AudioBitrate = Convert.ToUInt32(audioBitrateNode.ToString());
                }
                // For tracks, Image comes from the large image meta element; Album reads Image
                // from the thumbnail one.
                XPathNavigator imageNode = nav.SelectSingleNode("meta[@rel='http://www.amazon.com/dmusic/imageLarge']");
                if (imageNode != null)
                {
                    Image = new Uri(imageNode.ToString());
                }
                XPathNavigator reldateNode = nav.SelectSingleNode("meta[@rel='http://www.amazon.com/dmusic/originalReleaseDate']");
                if (reldateNode != null)
                {
                    ReleaseDate = GetReleaseDate(reldateNode);
                }
                XPathNavigator delivResNode = nav.SelectSingleNode("meta[@rel='http://www.amazon.com/dmusic/deliveryRestrictions']");
                if (delivResNode != null)
                {
                    DeliveryRestrictions = ParseDeliveryRestructions(delivResNode);
                }
            }

            public override string ToString()
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.AppendFormat("ResultIndex: {0}" + Environment.NewLine, ResultIndex);
                if ( ASIN != null )
                {
                    strBuilder.AppendFormat("ASIN: {0}" + Environment.NewLine, ASIN);
                }
                if ( Creator != null )
                {
                    strBuilder.AppendFormat("Creator: {0}" + Environment.NewLine, Creator);
                }
                if ( Title != null )
                {
                    strBuilder.AppendFormat("Title: {0}" + Environment.NewLine, Title);
                }
                if ( Price != null )
                {
                    strBuilder.AppendFormat("Price: {0}" + Environment.NewLine, Price);
                }
                if ( Album != null )
                {
                    strBuilder.AppendFormat("Album: {0}" + Environment.NewLine, Album);
                }
                if ( Duration != null )
                {
                    strBuilder.AppendFormat("Duration: {0}" + Environment.NewLine, Duration);
                }
                if ( AudioBitrate != null )
                {
                    strBuilder.AppendFormat("AudioBitrate: {0}" + Environment.NewLine, AudioBitrate);
                }
                if (Image != null)
                {
                    strBuilder.AppendFormat("Image: {0}" + Environment.NewLine, Image);
                }
                return strBuilder.ToString();
            }
        }

        /// <summary>
        /// Parses one search or top-list reply into a collection of T. Only Track, Artist and Album
        /// are supported, and any other T throws as soon as a result is found.
        /// </summary>
        public class SearchResults<T> : System.Collections.ObjectModel.Collection<T>
        {

            public SearchResults(XPathNavigator nav)
            {
                Parse(nav);
            }

            private String mSortBy;

            /// <summary>
            /// Returns an empty string instead of null when the reply had no sortBy.
            /// </summary>
            public String SortBy
            {
                get
                {
                    if (!string.IsNullOrEmpty(mSortBy))
                    {
                        return mSortBy;
                    }
                    return string.Empty;
                }
            }

            private int? mPageNumber;

            /// <summary>
            /// PageNumber, PageSize, MatchCount and TotalCount each return 0 when their stats
            /// element was missing. ToString still tells absent values apart through the nullable
            /// fields.
            /// </summary>
            public int PageNumber
            {
                get
                {
                    if (mPageNumber == null)
                    {
                        return 0;
                    }
                    return (int)mPageNumber;
                }
            }

            private int? mPageSize;

            public int PageSize
            {
                get
                {
                    if (mPageSize == null)
                    {
                        return 0;
                    }
                    return (int)mPageSize;
                }
            }

            private int? mMatchCount;

            public int MatchCount
            {
                get
                {
                    if (mMatchCount == null)
                    {
                        return 0;
                    }
                    return (int)mMatchCount;
                }
            }

            private int? mTotalCount;

            public int TotalCount
            {
                get
                {
                    if (mTotalCount == null)
                    {
                        return 0;
                    }
                    return (int)mTotalCount;
                }
            }
            
            private void Parse(XPathNavigator nav)
            {
                // These absolute paths start at the document root, so the reply must have a
                // results root element. Elements in a namespace would not match.
                XPathNavigator sortByNode = nav.SelectSingleNode("/results/stats/sortBy");
                if (sortByNode != null)
                {
                    mSortBy = sortByNode.ToString();
                }
                XPathNavigator pageNumberNode = nav.SelectSingleNode("/results/stats/pageNumber");
                if (pageNumberNode != null)
                {
                    // Convert.ToInt32 throws FormatException or OverflowException for bad numbers,
                    // which fails the whole constructor.
                    mPageNumber = Convert.ToInt32(pageNumberNode.ToString());
                }
                XPathNavigator pageSizeNode = nav.SelectSingleNode("/results/stats/pageSize");
                if (pageSizeNode != null)
                {
                    mPageSize = Convert.ToInt32(pageSizeNode.ToString());
                }
                XPathNavigator matchCountNode = nav.SelectSingleNode("/results/stats/matchCount");
                if (matchCountNode != null)
                {
                    mMatchCount = Convert.ToInt32(matchCountNode.ToString());
                }
                XPathNavigator totalCountNode = nav.SelectSingleNode("/results/stats/totalCount");
                if (totalCountNode != null)
                {
                    mTotalCount = Convert.ToInt32(totalCountNode.ToString());
                }
                // parse the results
                XPathNavigator firstResultNode = nav.SelectSingleNode("/results/result[1]/@index");
                // The first and last index attributes only set how many times the loop runs.
                // Results are then addressed by their position in the document.
                XPathNavigator lastResultNode = nav.SelectSingleNode("/results/result[last()]/@index");
                if (firstResultNode != null && lastResultNode != null)
                {
                    uint first = Convert.ToUInt32(firstResultNode.ToString());
                    uint last = Convert.ToUInt32(lastResultNode.ToString());
                    uint position = 1;
                    // Example: indexes 11 through 20 make i run from 11 to 20 while position goes
                    // from 1 to 10, so result[1] through result[10] are read. Each item keeps its
                    // own index attribute as ResultIndex.
                    for (uint i = first; i <= last; i++, position++)
                    {
                        string resultNodePath = String.Format("/results/result[{0}]/@index", position);
                        XPathNavigator resultNode = nav.SelectSingleNode(resultNodePath);
                        if (resultNode != null)
                        {
                            uint index = Convert.ToUInt32(resultNode.ToString());
                            // The item type is chosen by comparing typeof(T), so one parser serves
                            // all three collections. The object cast is needed before casting to
                            // T.
                            if (typeof(T) == typeof(Track))
                            {
                                string resultTrackPath = String.Format("/results/result[{0}]/track", position);
                                // If a result has no track element, trackNode is null and Track's
                                // Parse fails on it.
                                XPathNavigator trackNode = nav.SelectSingleNode(resultTrackPath);
                                object trackObj = new Track(trackNode, index);
                                Add((T)trackObj);
                            }
                            else if (typeof(T) == typeof(Artist))
                            {
                                string resultArtistPath = String.Format("/results/result[{0}]/artist", position);
                                XPathNavigator artistNode = nav.SelectSingleNode(resultArtistPath);
                                object artistObj = new Artist(artistNode, index);
                                Add((T)artistObj);
                            }
                            else if ( typeof(T) == typeof(Album) )
                            {
                                string resultAlbumPath = String.Format("/results/result[{0}]/album", position);
                                XPathNavigator albumNode = nav.SelectSingleNode(resultAlbumPath);
                                object albumObj = new Album(albumNode, index);
                                Add((T)albumObj);
                            }
                            else
                            {
                                // Reached only when at least one result exists. With zero results,
                                // an unsupported T produces an empty collection without an error.
                                throw new InvalidOperationException("unknown result type");
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Prints only the stats present in the reply, then every item through its own
            /// ToString.
            /// </summary>
            public override string ToString()
            {
                StringBuilder strBuilder = new StringBuilder();
                if (mSortBy != null)
                {
                    strBuilder.AppendFormat("SortBy: {0}" + Environment.NewLine, mSortBy);
                }
                if (mPageNumber != null)
                {
                    strBuilder.AppendFormat("PageNumber: {0}" + Environment.NewLine, mPageNumber.Value);
                }
                if (mPageSize != null)
                {
                    strBuilder.AppendFormat("PageSize: {0}" + Environment.NewLine, mPageSize.Value);
                }
                if (mMatchCount != null)
                {
                    strBuilder.AppendFormat("MatchCount: {0}" + Environment.NewLine, mMatchCount.Value);
                }
                if (mTotalCount != null)
                {
                    strBuilder.AppendFormat("TotalCount: {0}" + Environment.NewLine, mTotalCount.Value);
                }
                strBuilder.Append("Results:" + Environment.NewLine);
                foreach (T result in this)
                {
                    strBuilder.Append(result + Environment.NewLine);
                }
                return strBuilder.ToString();
            }
        }

        /// <summary>
        /// Each value is its own power of two, so restrictions combine with OR. Example: NoBuy |
        /// AlbumOnly = 5.
        /// </summary>
        [Flags]
        private enum DeliveryRestrictionType
        {
            None = 0,
            NoBuy = 1,
            IsFree = 2,
            AlbumOnly = 4,
            NoStream = 8
        }

        /// <summary>
        /// The case-insensitive comparer lets "NoBuy" and "NOBUY" match the lowercase keys.
        /// </summary>
        private static readonly IDictionary<string, DeliveryRestrictionType> DeliveryRestrictionMap = new Dictionary<string, DeliveryRestrictionType>(StringComparer.InvariantCultureIgnoreCase) {
            { "nobuy", DeliveryRestrictionType.NoBuy },
            { "isfree", DeliveryRestrictionType.IsFree },
            { "albumonly", DeliveryRestrictionType.AlbumOnly },
            { "nostream", DeliveryRestrictionType.NoStream }
        };

        /// <summary>
        /// Example: "nobuy,albumonly" splits into two entries mapped to 1 and 4, giving 5. Unknown
        /// entries are skipped, and an empty string gives None.
        /// </summary>
        private static DeliveryRestrictionType ParseDeliveryRestructions(XPathNavigator deliveryRestrictions)
        {
            DeliveryRestrictionType res = DeliveryRestrictionType.None;
            string[] restrictions = deliveryRestrictions.ToString().Split(',');
            foreach (var restriction in restrictions)
            {
                DeliveryRestrictionType mapped;
                if (DeliveryRestrictionMap.TryGetValue(restriction, out mapped))
                {
                    res |= mapped;
                }

            }
            return res;
        }

        private static DateTime GetReleaseDate(XPathNavigator releaseDate)
        {
            DateTime reldate;

            // Example: "20080115" parses to 15 January 2008. Any other form, such as "2008-01-15",
            // fails and gives DateTime.MinValue.
            if (DateTime.TryParseExact(releaseDate.ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out reldate))
            {
                return reldate;
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Only the query is URL-encoded; associateTag and type go in as they are. The reply is
        /// parsed by the caller into typed results.
        /// </summary>
        private static XmlDocument Search(string query, string type, int pageSize, int pageNumber, string associateTag)
        {
            Uri searchURL = new Uri(String.Format("https://www.amazon.com/gp/dmusic/aws/search.html?clientid={0}&query={1}&type={2}&pagesize={3}&pagenumber={4}", associateTag, HttpUtility.UrlEncode(query), type, pageSize, pageNumber));
            return FetchXml(searchURL);
        }

        public static SearchResults<Track> SearchTracks(string query, int pageSize, int pageNumber, string associateTag)
        {
            // The type string picks the kind of result, and it must match the element
            // SearchResults<Track> reads, track.
            XmlDocument result = Search(query, "TRACK", pageSize, pageNumber, associateTag);
            return new SearchResults<Track>(result.CreateNavigator());
        }

        public static SearchResults<Artist> SearchArtists(string query, int pageSize, int pageNumber, string associateTag)
        {
            // ARTIST results are read as artist elements by SearchResults<Artist>.
            XmlDocument result = Search(query, "ARTIST", pageSize, pageNumber, associateTag);
            return new SearchResults<Artist>(result.CreateNavigator());
        }

        public static SearchResults<Album> SearchAlbums(string query, int pageSize, int pageNumber, string associateTag)
        {
            // ALBUM results are read as album elements. Their nested trackList elements become
            // each Album's TrackList.
            XmlDocument result = Search(query, "ALBUM", pageSize, pageNumber, associateTag);
            return new SearchResults<Album>(result.CreateNavigator());
        }

        /// <summary>
        /// item is spliced into the page name, for example "Albums" gives topAlbums.html.
        /// newReleases becomes 1 or 0. T must be Track, Artist or Album for SearchResults to parse
        /// results.
        /// </summary>
        private static SearchResults<T> TopItem<T>(string item, int maxResults, int offset, bool newReleases, string associateTag)
        {
            Uri topURL = new Uri( String.Format("http://www.amazon.com/gp/dmusic/aws/top{0}.html?clientid={1}&numresults={2}&offset={3}&newreleases={4}", item, associateTag, maxResults, offset, (newReleases) ? 1 : 0));
            XmlDocument result = FetchXml(topURL);
            return new SearchResults<T>(result.CreateNavigator());
        }

        public static SearchResults<Album> TopAlbums(int maxResults, int offset, bool newReleases, string associateTag)
        {
            return TopItem<Album>("Albums", maxResults, offset, newReleases, associateTag);
        }

        public static SearchResults<Track> TopTracks(int maxResults, int offset, bool newReleases, string associateTag)
        {
            return TopItem<Track>("Tracks", maxResults, offset, newReleases, associateTag);
        }

        public static SearchResults<Artist> TopArtists(int maxResults, int offset, string associateTag)
        {
            // Built separately from TopItem because the artists list takes no newreleases
            // argument.
            Uri topURL = new Uri(String.Format("http://www.amazon.com/gp/dmusic/aws/topArtists.html?clientid={0}&numresults={1}&offset={2}", associateTag, maxResults, offset));
            XmlDocument result = FetchXml(topURL);
            return new SearchResults<Artist>(result.CreateNavigator());
        }

        public static Album LookupAlbum(string albumAsin, string associateTag)
        {
            var topURL = new Uri(String.Format("http://www.amazon.com/gp/dmusic/aws/lookupAlbum.html?clientid={0}&ASIN={1}", associateTag, albumAsin));
            XmlDocument result = FetchXml(topURL);

            XPathNavigator resultNav = result.CreateNavigator();
            // Relative to the document node, so this finds the root element only if it is named
            // album. The album gets ResultIndex 0.
            XPathNavigator nav = resultNav.SelectSingleNode("album");
            return new Album(nav, 0);
        }

        public static String AssociateTag
        {
            // Fetched from the ThemeManagerInstance resource each time it is read, except inside
            // PurchaseArgTemplate, which captured it once.
            get { return ThemeManagerInstance.Instance.GetString("AssociateTag"); }
        }

        public const String ExplictText = "[Explicit]";

        /// <summary>
        /// Called by Album and Track while parsing. Example: "Song [Explicit]" matches from the
        /// space before the bracket, giving "Song" with isExplicit true; "Song (explicit)" also
        /// matches because case is ignored.
        /// </summary>
        public static string StripExplicit(string title, out bool isExplicit)
        {
            // The closing bracket or parenthesis is required and must end the string, so a bare
            // trailing "Explicit" doesn't match. The opening bracket is optional.
            Regex explicitTailRegex = new Regex(@"\s*[\[\(]*Explicit[\]\)]$", RegexOptions.IgnoreCase);
            var explicitMatch = explicitTailRegex.Match(title);

            isExplicit = explicitMatch.Success;
            if (isExplicit)
            {
                // Cutting at the match index also removes the whitespace before the marker, so no
                // trailing space is left.
                title = title.Substring(0, explicitMatch.Index);
            }
            return title;
        }

        /// <summary>
        /// The read-only surface shared by Album and Track, so code that shows prices or purchase
        /// state can handle either kind.
        /// </summary>
        public interface IStoreItem
        {
            String ASIN { get; }
            String Creator { get; }
            String Title { get; }
            String Price { get; }
            bool IsFree { get; }
            bool CanPurchase { get; }
        }
    }
}
