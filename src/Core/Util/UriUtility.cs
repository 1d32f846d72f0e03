using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Evderen.PExplorer.Core.BackendInterfaces;

namespace Evderen.PExplorer.Core.Util
{
    /// <summary>
    /// Provides some useful methods with urls
    /// </summary>
    public class UriUtility
    {
        public const string urlPrefixRegex = "(http|https|ftp)://";
        public const string httpPrefix = @"http://";
        private const string wwwPrefix = "www.";



        /// <summary>
        /// Получает домен из строки адресса
        /// В качестве аргумента можно задавать как полный адрес (начинающийся с http:// или https://),
        /// так и неполный (www.example.com)  
        /// </summary>
        /// <param name="uri">Адрес</param>
        /// <returns>Домен</returns>
        public static string GetHost(string uri)
        {
            if (String.IsNullOrEmpty(uri))
            {
                throw new ArgumentException("URL can't be empty", "uri");
            }

            try
            {
                if (!Regex.Match(uri, "^" + urlPrefixRegex, RegexOptions.IgnoreCase).Success)
                {
                    uri = httpPrefix + uri;
                }

                Uri u = new Uri(uri);

                string host = u.Host;

                if (host.StartsWith(wwwPrefix))
                {
                    host = host.Remove(0, 4);
                }

                return host;
            }
            catch (UriFormatException e)
            {
                throw new BackendException("Bad uri format: " + uri, e);
            }
        }

        public static bool Equal(string uri1, string uri2)
        {
            return Equal(uri1, uri2, false);
        }
        /// <summary>
        /// Checks two uris for equality
        /// </summary>
        /// <param name="uri1">1st URI</param>
        /// <param name="uri2">2nd URI</param>
        /// <param name="wwwFix">If true then trailing "www." can not matter</param>
        /// <returns>If true URIs are similiar even with different "http" or "ftp"</returns>
        public static bool Equal(string uri1, string uri2, bool wwwFix)
        {
            // Both strings must be absolute addresses, because the Uri constructor throws
            // UriFormatException otherwise and nothing here catches it.
            Uri u1 = new Uri(uri1);
            Uri u2 = new Uri(uri2);
            if (wwwFix && (!u1.Host.StartsWith(wwwPrefix)))
            {
                u1 = new Uri("http://www." + u1.Host + u1.PathAndQuery);
            }
            if (wwwFix && (!u2.Host.StartsWith(wwwPrefix)))
            {
                u2 = new Uri("http://www." + u2.Host + u2.PathAndQuery);
            }
            return 0 == Uri.Compare(u1, u2, UriComponents.Host | UriComponents.PathAndQuery, UriFormat.Unescaped, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Determines if candidateUrl is a subdomain of current URL
        /// </summary>
        public static bool IsSubdomain(string hostUrl, string candidateUrl)
        {
            hostUrl = GetHost(hostUrl);
            if (hostUrl.StartsWith(wwwPrefix))
            {
                hostUrl = Regex.Replace(hostUrl, @"^www\.", "");
            }
            candidateUrl = GetHost(candidateUrl);
            return (candidateUrl == hostUrl || candidateUrl.EndsWith("." + hostUrl));
        }


        /// <summary>
        /// Extract file extension from url.
        /// </summary>
        /// <param name="uri">Address</param>
        /// <returns>File extension</returns>
        public static string GetExtension(string uri)
        {
            if (String.IsNullOrEmpty(uri))
            {
                throw new ArgumentException("URL can't be empty", "uri");
            }

            try
            {
                if (!Regex.Match(uri, "^" + urlPrefixRegex, RegexOptions.IgnoreCase).Success)
                {
                    uri = httpPrefix + uri;
                }

                Uri u = new Uri(uri);

                int period = u.LocalPath.LastIndexOf(".");

                if (period < 0)
                    return "";
                else
                    return u.LocalPath.Substring(period);
            }
            catch (UriFormatException e)
            {
                throw new BackendException("Bad uri format: " + uri, e);
            }
        }

        public static bool IsUri(string input)
        {
            // The pattern accepts an optional http, https, ftp or ftps scheme or a leading ~/ or
            // /, then an optional user:password@. Next comes a host of at least two dot-separated
            // labels ending in a 2 to 5 character label, then an optional port of up to five
            // digits. Then come an optional path, a file name with a 3 or 4 character extension,
            // and query pairs; the rest of the input holds no white space. The Regex is built
            // anew on every call.
            Regex uriValidator = new Regex(@"^((ht|f)tp(s?)\:\/\/|~/|/)?([\w]+:\w+@)?([0-9a-zA-Z]{1}([\w\-]+\.)+([\w]{2,5}))(:[\d]{1,5})?((/?\w+/)+|/?)(\w+\.[\w]{3,4})?((\?\w+=\w+)?(&\w+=\w+)*)?\S*$", RegexOptions.IgnoreCase);
            return uriValidator.IsMatch(input);
        }
    }
}
