/*
 * Sends authenticated web requests to a given URL and deserializes the XML reply into a
 * caller-chosen type. All state is static and shared by every caller: the credential, the timeout
 * and the time of the last request. Wait uses that time to space requests more than 1.5 seconds
 * apart. ChangeCredentials must be called before MakeRequest, which otherwise throws. Each reply
 * is rewrapped by ProcessXmlResponse under a result root before deserialization, and web, parse
 * and URI failures are logged and turned into plugin exceptions.
 */
using System;
using System.Net;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.DeliciousPlugin.Exceptions;
using Evderen.PExplorer.Core.Util;
using System.Threading;

namespace Evderen.PExplorer.DeliciousPlugin.DeliciousAPI
{
    class WebRequestManager
    {
        /// <summary>
        /// Milliseconds, as WebRequest.Timeout expects: 100000 is 100 seconds.
        /// </summary>
        static int _defaultWebRequestTimeOut = 100000;
        static int _webRequestTimeOut = _defaultWebRequestTimeOut;
        public static int DefaultWebRequestTimeOut { get { return _defaultWebRequestTimeOut; } }
        public static int WebRequestTimeOut { get { return _webRequestTimeOut; } set { _webRequestTimeOut = value; } }

        static NetworkCredential credential = null;
        public static NetworkCredential Credential { get { return credential; } }

        public static void ChangeCredentials(string login, string password)
        {
            credential = new NetworkCredential(login, password);
        }

        /// <summary>
        /// DateTime.MinValue makes the first call to Wait return at once.
        /// </summary>
        static DateTime lastRequestTime = DateTime.MinValue;
        static readonly int waitTime = 1500;

        static void Wait()
        {
            // Each round sleeps a full waitTime rather than the remaining gap. If the last request
            // was 500 ms ago, Wait sleeps 1500 ms, sees 2000 ms elapsed and returns. The timestamp
            // is set before the request is sent, so spacing is measured between request starts.
            while (true)
            {
                if ((DateTime.Now - lastRequestTime).TotalMilliseconds > waitTime)
                {
                    lastRequestTime = DateTime.Now;
                    return;
                }
                else
                {
                    Thread.Sleep(waitTime);
                }
            }
        }

        /// Does all the work behind the scenes.
        /// Sends the requestText over HTTP, parses the returned
        /// XML Document and returns it deserialized as T
        public static T MakeRequest<T>(string requestText)
        {
            // This check comes before Wait, so a missing login fails without delay or network
            // traffic.
            if (credential == null)
            {
                throw new NoCredentialsException();
            }

            try
            {
                Wait();
                WebRequest request = WebRequest.Create(requestText);

                request.Credentials = credential;

                request.Timeout = _webRequestTimeOut;

                // Only the URL, user name and timeout are logged, not the password.
                Logging.Info("BOOKMARKING: del.cio.us - Sending request." + Environment.NewLine +
                    "request: " + requestText + Environment.NewLine +
                    "username: " + credential.UserName + Environment.NewLine +
                    "timeout: " + _webRequestTimeOut);

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (Stream s = response.GetResponseStream())
                    {
                        StreamReader r = new StreamReader(s);
                        string resultsXml = r.ReadToEnd();
                        resultsXml = ProcessXmlResponse(resultsXml);
                        try
                        {
                            var deserial = new XmlSerializer(typeof(T));
                            // DTDs in the reply are ignored and no resolver is set, so no external
                            // resources are resolved during parsing.
                            var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                            return (T)deserial.Deserialize(XmlReader.Create(new StringReader(resultsXml), readerSettings));
                        }
                        catch (InvalidOperationException ex)
                        {
                            Logging.Warning(ex, "Can't deserialize delicious results: " + resultsXml);
                            // The raw XML is logged, then the exception is rethrown. The outer
                            // InvalidOperationException handler wraps it in a BackendException.
                            throw;
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                // The HTTP status is found by searching the exception message: "(401)" marks a
                // rejected login and "(503)" an unavailable service. Any other web failure becomes
                // a BackendException that keeps the original as its inner exception.
                if (ex.Message.Contains("(401)")) //(401) Unauthorized
                {
                    Logging.Warning(ex, "Authorization failed");
                    throw new AuthorizationException();
                }
                else if (ex.Message.Contains("(503)"))
                {
                    Logging.Error(ex, "Service unavailable");
                    throw new ServiceUnavailableException();
                }
                else
                {
                    Logging.Warning(ex, "Error querying del.icio.us");
                    throw new BackendException("Error retrieveing search results", ex);
                }
            }
            catch (InvalidOperationException ex)
            {
                Logging.Error(ex);
                throw new BackendException("Error retrieveing search results", ex);
            }
            catch (NotSupportedException ex)
            {
                // WebRequest.Create throws NotSupportedException for a URI scheme with no
                // registered handler.
                Logging.Error(ex);
                throw new BackendException("Error retrieveing search results", ex);
            }
        }

        //Xml Serialization using the Exerimental framework requires a al different
        //header than the ones the delicious API gives
        static string _xmlResponseHeaderEncoding = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
        static string _xmlResponseHeaderStandalone = "<?xml version='1.0' standalone='yes'?>";
        /// <summary>
        /// Replaces the reply's XML declaration and opens a result element declaring the xsi and
        /// xsd namespaces. The reply's own root becomes a child of result, so T must map to that
        /// wrapper.
        /// </summary>
        static string _xmlDeserialHeader = "<?xml version=\"1.0\" ?><result xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">";
        static string _xmlDeserialClosingTag = "</result>";
        /// <summary>
        /// Example: "&lt;?xml version='1.0' standalone='yes'?&gt;&lt;posts/&gt;" becomes "&lt;?xml
        /// version="1.0" ?&gt;&lt;result ...&gt;&lt;posts/&gt;&lt;/result&gt;". Only one
        /// declaration form is handled per reply, and the UTF-8 form is checked first.
        /// </summary>
        static string ProcessXmlResponse(string xmlResponse)
        {
            string res = xmlResponse;
            if (res.Contains(_xmlResponseHeaderEncoding))
            {
                res = res.Replace(_xmlResponseHeaderEncoding, _xmlDeserialHeader);
            }
            else if (res.Contains(_xmlResponseHeaderStandalone))
            {
                res = res.Replace(_xmlResponseHeaderStandalone, _xmlDeserialHeader);
            }

            // The closing tag is appended to every reply, closing the result element opened with
            // the replaced declaration.
            res = res + _xmlDeserialClosingTag;
            return res;
        }
    }
}
