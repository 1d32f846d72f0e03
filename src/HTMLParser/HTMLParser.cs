/*
 * Turns raw HTML into plain text and pulls page metadata and links out of it, all through static
 * methods with no shared state. Raw bytes become a string in FromByteStream or FromByteArray,
 * which try a forced encoding, then one found in the first 600 bytes, then UTF-8. StripHTML
 * decodes character references, reads the title and the keywords and description meta tags from
 * the untouched source, and then reduces the markup to text with a fixed sequence of regex passes.
 * GetLinksDirty gathers absolute, de-duplicated href targets from the body. GetMetaTags and
 * GetAttributes form the small tag-attribute parser that both the metadata and charset lookups
 * rely on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Globalization;

namespace Evderen.PExplorer.HTMLParser
{
    /// <summary>
    /// Every member is static and works only on its arguments, so calls can be made in any order.
    /// </summary>
    public class HTMLParser
    {
        /// <summary>
        /// Matches a lowercase " href" preceded by a space, with an optional opening quote; group 1
        /// is the whole target, group 2 the optional http or https scheme, group 3 the rest, and
        /// the target ends at a single or double quote, whitespace or '&gt;'.
        /// </summary>
        const String linkRegex = " href=['\"]?((https?://)?([^'\\\"\\s\\>\\r\\n]+))"; 
        /// <summary>
        /// Targets that begin with any of these (compared case-insensitively) are dropped before
        /// URI resolution.
        /// </summary>
        private static readonly string[] IgnoreListStart = new string[] {"#", "javascript:", "mailto:"};
        /// <summary>
        /// Targets that end with any of these (compared case-insensitively) are dropped, which
        /// leaves out stylesheets, common images and the favicon.
        /// </summary>
        private static readonly string[] IgnoreListEnd = new string[] { ".css", ".png", ".jpg", ".bmp", "favicon.ico" };
        // Legacy code pages (windows-1251, koi8-r, ...) decode only once this provider is registered.
        static HTMLParser() { Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); }
        public static String[] GetLinks(String source, String baseUrl)
        {
            var links = new List<String>();
            // Удаляем комментарии
            String s = Regex.Replace(source, "(<!--).*?(-->)", String.Empty, RegexOptions.IgnoreCase);
            s = ConvertEscapedPredefinedSymbols(source);
            s = ConvertEscapedUnicodeSymbols(s);
            MatchCollection linkTags = Regex.Matches(source, "(<link>).*?(</link>)", RegexOptions.IgnoreCase);
            MatchCollection aTags = Regex.Matches(source, "(<a>).*?(</a>)", RegexOptions.IgnoreCase);
            MatchCollection areaTags = Regex.Matches(source, "(<area>).*?(</area>)", RegexOptions.IgnoreCase);
            return links.ToArray();
        }

        /// <summary>
        /// Same as the three-argument overload with false as the last argument.
        /// </summary>
        public static String[] GetLinksDirty(String html, String defaultDomain)
        {
            return GetLinksDirty(html, defaultDomain, false);
        }

        public static String[] GetLinksDirty(String html, String defaultLocation, Boolean localLinks)
        {
            // exclude head
            int offset = html.IndexOf("<body", 0, StringComparison.InvariantCultureIgnoreCase);
            // Only text from the first "<body" onward is scanned, so link tags in the head are not
            // collected; if there is no body tag the whole string is used.
            if (offset >= 0) { html = html.Substring(offset); }
            // По-умолчанию считаем протокол http://        
            if (!defaultLocation.Contains("://")) defaultLocation = "http://" + defaultLocation;            
            // The base is parsed outside the try below, so a location that still fails to parse
            // after the scheme is added throws to the caller.
            Uri defaultUri = new Uri(defaultLocation);
            MatchCollection links = Regex.Matches(html, linkRegex, RegexOptions.Multiline);
            var resultLinks = new List<String>();
            for (int i = 0; i < links.Count; i++)
            {
                // Group 1 holds the raw target, either relative or absolute.
                String l = links[i].Groups[1].Value;
                // The goto skips straight to the end of the loop body, so an ignored target never
                // reaches resolution or the result list.
                foreach(String startFrom in IgnoreListStart)
                    if (l.StartsWith(startFrom, true, CultureInfo.InvariantCulture))
                        goto continue_l;
                foreach (String endWith in IgnoreListEnd)
                    if (l.EndsWith(endWith, true, CultureInfo.InvariantCulture))
                        goto continue_l;
                try
                {
                    Uri linkUri = new Uri(defaultUri, l);                    
                    l = linkUri.AbsoluteUri;
                    // The list keeps the order in which targets are first seen, and later
                    // duplicates of the same absolute URI are dropped.
                    if (!resultLinks.Contains(l)) { resultLinks.Add(l); }
                }
                catch (UriFormatException) { /* urls may be not well-formed */ }
                continue_l:;
            }
            return resultLinks.ToArray();
        }

        /// <summary>
        /// Returns the visible text together with the title, keywords and description; the metadata
        /// is read from the original source, not from the stripped copy.
        /// </summary>
        public static StrippedHTML StripHTML(String source)
        {
            String stripped;

            // Удаляем комментарии
            stripped = Regex.Replace(source, "(<!--).*?(-->)", String.Empty, RegexOptions.IgnoreCase);
            // Character references are turned into text before any tag is removed, and the named
            // entities become spaces.
            stripped = ConvertEscapedPredefinedSymbols(stripped);
            stripped = ConvertEscapedUnicodeSymbols(stripped);
            String title = "", keywords = "", description = "";
            // Extract <title>
            Match titleTagMatch = Regex.Match(source, "(<title>).*?(</title>)", RegexOptions.IgnoreCase);
            if (titleTagMatch.Success)
            {
                // Cuts the 7-character "<title>" and the 8-character "</title>"; only a bare title
                // tag on a single line matches.
                String pureTitleTag = titleTagMatch.ToString().Substring(7);
                title = pureTitleTag.Remove(pureTitleTag.Length-8);
            }
            // Keywords and description
            String[] metaTags = GetMetaTags(source);
            Dictionary<String, String> attrs;
            // Every meta tag is checked, so if keywords or description appear more than once the
            // last one wins.
            foreach (String metaTag in metaTags)
            {
                attrs = GetAttributes(metaTag);
                if (attrs.ContainsKey("name") && attrs.ContainsKey("content"))
                {
                    // The name comparison ignores case, while the content is kept exactly as
                    // written.
                    if (attrs["name"].ToLower() == "keywords")
                        keywords = attrs["content"];
                    else if (attrs["name"].ToLower() == "description")
                        description = attrs["content"];
                }
            }
            // Flattening line breaks here is what lets the later ".*?" patterns, which run without
            // Singleline, match head, script and style blocks that spanned several lines.
            stripped = stripped.Replace("\r", " ");
            stripped = stripped.Replace("\n", " ");
            stripped = stripped.Replace("\t", string.Empty);
            // Collapses runs of spaces to one, so the "( )*" parts of the tag patterns below only
            // ever see zero or one space.
            stripped = Regex.Replace(stripped, @"( )+", " "); // убираем двойные пробелы
            
            // Opening tags with attributes are rewritten to a bare "<head>" so that the pair
            // pattern further down can match them; the same three-step treatment follows for
            // script and style.
            stripped = Regex.Replace(stripped,
                         @"<( )*head([^>])*>", "<head>",
                         RegexOptions.IgnoreCase);
            stripped = Regex.Replace(stripped,
                         @"(<( )*(/)( )*head( )*>)", "</head>",
                         RegexOptions.IgnoreCase);
            stripped = Regex.Replace(stripped,
                         @"(<head>).*?(</head>)", String.Empty,
                         RegexOptions.IgnoreCase);
            stripped = Regex.Replace(stripped,
                         @"<( )*script([^>])*>", "<script>",
                         RegexOptions.IgnoreCase);
            stripped = Regex.Replace(stripped,
                         @"(<( )*(/)( )*script( )*>)", "</script>",
                         RegexOptions.IgnoreCase);
            stripped = Regex.Replace(stripped,
                         @"(<script>).*?(</script>)", String.Empty,
                         RegexOptions.IgnoreCase);
            stripped = Regex.Replace(stripped,
                         @"<( )*style([^>])*>", "<style>",
                         RegexOptions.IgnoreCase);
            stripped = Regex.Replace(stripped,
                         @"(<( )*(/)( )*style( )*>)", "</style>",
                         RegexOptions.IgnoreCase);
            stripped = Regex.Replace(stripped,
                         @"(<style>).*?(</style>)", String.Empty,
                         RegexOptions.IgnoreCase);
            // Table cells become tabs; since all original tabs were removed above, these are the
            // only tabs in the output.
            stripped = Regex.Replace(stripped, @"<( )*td([^>])*>", "\t",
                         RegexOptions.IgnoreCase);
            // br, li, div, tr and p become carriage returns, which are the only line breaks left
            // in the output because the original CR and LF were turned into spaces above.
            stripped = Regex.Replace(stripped,
                         @"<( )*br( )*(/)?>", "\r",
                         RegexOptions.IgnoreCase);
            stripped = Regex.Replace(stripped,
                         @"<( )*li( )*>", "\r",
                         RegexOptions.IgnoreCase);
            stripped = Regex.Replace(stripped,
                         @"<( )*div([^>])*>", "\r\r",
                         RegexOptions.IgnoreCase);
            stripped = Regex.Replace(stripped,
                         @"<( )*tr([^>])*>", "\r\r",
                         RegexOptions.IgnoreCase);
            stripped = Regex.Replace(stripped,
                         @"<( )*p([^>])*>", "\r\r",
                         RegexOptions.IgnoreCase);
            // Any tag left after the conversions above is removed without leaving a space behind.
            stripped = Regex.Replace(stripped,
                         @"<[^>]*>", String.Empty,
                         RegexOptions.IgnoreCase);
            // Removes any remaining entity of 2 to 6 characters between '&' and ';'.
            stripped = Regex.Replace(stripped,
                         @"&(.{2,6});", String.Empty,
                         RegexOptions.IgnoreCase);
            return new StrippedHTML(stripped, title, keywords, description);
        }

        /// <summary>
        /// Each name is matched as a prefix without its ';' and ignoring case, and is replaced by a
        /// space, so "&amp;nbsp;" becomes " ;" with the semicolon left behind.
        /// </summary>
        private static String ConvertEscapedPredefinedSymbols(String source)
        {
            source = Regex.Replace(source,
                        @"&quot", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&amp", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&apos", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&lt", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&gt", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&nbsp", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&cent", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&pound", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&curren", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&yen", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&brvbar", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&copy", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&ordf", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&laquo", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&not", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&shy", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&reg", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&macr", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&deg", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&plusmn", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&sup2", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&sup3", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&acute", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&micro", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&para", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&middot", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&cedil", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&sup1", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&ordm", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&raquo", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&frac14", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&frac12", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&frac34", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&prop", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&infin", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&ang", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&and", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&or", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&spades", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&clubs", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&hearts", " ",
                        RegexOptions.IgnoreCase);
            source = Regex.Replace(source,
                        @"&diams", " ",
                        RegexOptions.IgnoreCase);
            return source;
        }

        /// <summary>
        /// Converts one numeric reference to its character: "&amp;#65;" reads "65" as decimal and
        /// "&amp;#x41;" reads "41" as hex, and both give "A".
        /// </summary>
        private static String EncodedHtmlCharToChar(Match match) 
        {
            String matchStr = match.ToString();
            int digitsStart = 2;
            NumberStyles numStyle = NumberStyles.Integer;
            // The 'x' after "&#" switches to hex parsing and moves the start of the digits from
            // index 2 to index 3.
            if (Char.ToUpper(matchStr[2]) == 'X') { numStyle = NumberStyles.HexNumber; digitsStart = 3;}
            String digits = matchStr.Substring(digitsStart, matchStr.Length-digitsStart-1);
            int intGlyph = 0;
            // If the digits do not parse, for example hex letters without the 'x', or name a
            // surrogate, which is no character by itself, the reference is returned unchanged.
            if (!Int32.TryParse(digits, numStyle, null, out intGlyph) || (intGlyph >= 0xD800 && intGlyph <= 0xDFFF)) { return matchStr; }
            return Char.ConvertFromUtf32(intGlyph);
        }

        private static String ConvertEscapedUnicodeSymbols(String source)
        {
            // Accepts 1 to 4 digits, so decimal values go up to 9999 and hex values up to FFFF.
            source = Regex.Replace(source, @"&#x?[0-9a-f]{1,4};", new MatchEvaluator(EncodedHtmlCharToChar), RegexOptions.IgnoreCase);
            return source;
        }

        /// <summary>
        /// Walks the meta tags in order and returns the first charset found, either from a charset
        /// attribute or parsed out of a content attribute; it returns an empty string if none is
        /// found.
        /// </summary>
        private static String ExtractCharsetFromHtml(String source)
        {
            String charset = "";
            String[] metaTags = GetMetaTags(source);
            foreach (String metaTag in metaTags)
            {
                Dictionary<String, String> attrs = GetAttributes(metaTag);
                if (attrs.ContainsKey("charset"))
                {
                    charset = attrs["charset"];
                    break;
                }
                else if (attrs.ContainsKey("content"))
                {
                    String content = attrs["content"];
                    charset = ExtractCharsetFromContentAttr(content);
                    if (charset.Length > 0) break;
                }
            }
            return charset;
        }

        /// <summary>
        /// Parses "text/html; charset=utf-8": everything after the first ';' is " charset=utf-8",
        /// leading delimiters are skipped, "charset" and '=' are consumed, and "utf-8" is read up
        /// to the next delimiter or the end.
        /// </summary>
        private static String ExtractCharsetFromContentAttr(String source)
        {
            if (source.Contains(";"))    
            {
                source = source.Substring(source.IndexOf(";")+1);
                // HTML whitespace characters: tab, line feed, vertical tab, form feed, carriage
                // return and space.
                char[] delim = new char[] { '\x009', '\x00A', '\x000B', '\x00C', '\x000D', '\x0020' };
                int i = 0;
                char c = ' ';
                bool noCharset = false;
                for (; i < source.Length; i++)
                {
                    c = source[i];
                    if (!delim.Contains(c))
                    {
                        // The check is case-sensitive, so only a lowercase "charset" is accepted.
                        noCharset = !source.Substring(i).StartsWith("charset");
                        break;
                    }
                }

                if (!noCharset)
                {
                    // Steps past the seven letters of "charset"; the loop after this must find '='
                    // as the next non-whitespace character.
                    i += 7;
                    // Jumping here with noCharset set makes the method fall through to the empty
                    // result.
                    if (i >= source.Length) { noCharset = true; goto no_charset; }
                    while ( i < source.Length )
                    {
                        c = source[i];
                        if (!delim.Contains(c))
                        {
                            noCharset = (c != '=');
                            i++;
                            break;
                        }
                        i++;
                    }
                }
                no_charset:
                if (!noCharset && i < source.Length)
                {
                    for (; i < source.Length; i++)
                    {
                        c = source[i];
                        if (!delim.Contains(c)) break;
                    }
                    if (i == source.Length) return "";
                    int c_strPos = i;
                    int c_end = -1;
                    // A quoted value ends at the matching quote; for charset='koi8-r' the result
                    // is koi8-r, without the quotes.
                    if (source[i] == '"') c_end = source.IndexOf('"', c_strPos + 1);
                    else if (source[i] == '\'') c_end = source.IndexOf('\'', c_strPos + 1);
                    if (c_end != -1)
                    {
                        return source.Substring(c_strPos + 1, c_end - c_strPos - 1);
                    } 
                    else 
                    {
                        if (source[i] == '"' || source[i] == '\'') return "";
                        // An unquoted value ends at the first whitespace or at the end of the
                        // string.
                        int endPos = source.IndexOfAny(delim, i);
                        if (endPos == -1) endPos = source.Length;
                        return source.Substring(i, endPos - i);                       
                    }
                }                
            }
            return "";
        }

        /// <summary>
        /// Parses tag text such as name="keywords" content="a, b" into {name: keywords, content: a,
        /// b}. Names are lowercased, a name with no '=' gets an empty value, and when a name
        /// repeats, the first value is kept.
        /// </summary>
        public static Dictionary<String, String> GetAttributes(String source)
        {
            // The '/' counts as whitespace, so a closing "/" in a self-closing tag adds no
            // attribute.
            char[] delim = new char[] { '\x009', '\x00A', '\x000B', '\x00C', '\x000D', '\x0020', '/' };
            var answer = new Dictionary<String, String>();
            int i = 0;
            String attr, val;
            bool invalidInput;

            do
            {
                attr = "";
                val = "";
                char c = ' ';
                invalidInput = false;

                for (; i < source.Length; i++)
                {
                    c = source[i];
                    // Reaching '<' or '>' before a name leaves attr empty, which ends parsing at
                    // the check further down.
                    if (c == '<' || c == '>') { invalidInput = true; break; }
                    else if (!delim.Contains(c)) break;
                }
                bool noValue = false;
                if (!invalidInput && i < source.Length)
                {
                    for (; i < source.Length; i++)
                    {
                        c = source[i];
                        if (delim.Contains(c)) { noValue = true; break; }
                        else if (c == '=' && attr.Length > 0) { if (i >= source.Length - 1) { break; } i++; break; }
                        else if (c == '<' || c == '>') { invalidInput = true; break; }
                        // Only ASCII A to Z are lowercased, by adding 32.
                        if (c >= 'A' && c <= 'Z') c = (char)(c + 32);
                        attr += c;
                    }
                }
                if (!invalidInput)
                {
                    // The name stopped at whitespace, so the next non-whitespace character has to
                    // be '='; anything else means the attribute has no value and that character
                    // starts the next name.
                    if (noValue && i < source.Length)                                    
                    {
                        for (; i < source.Length; i++)
                        {
                            c = source[i];
                            if (!delim.Contains(c))
                            {
                                if (c != '=') { invalidInput = true; break; }
                                else { if (i >= source.Length - 1) { break; } i++; break; }
                            }
                        }
                    }
                }
                if (!invalidInput && i < source.Length)
                {
                    for (; i < source.Length; i++)
                    {
                        c = source[i];
                        if (!delim.Contains(c)) break;
                    }
                    c = i < source.Length ? source[i] : ' ';
                    // Only double quotes delimit a value; a single-quoted value is read up to the
                    // next whitespace with its quote marks kept.
                    if (c == '"')
                    {
                        i++;
                        for (; i < source.Length; i++)
                        {
                            c = source[i];
                            if (c == '<' || c == '>') break;
                            else if (c == '"') { if (i >= source.Length) { break; } i++; break;}                       
                            val += c;
                        }
                    }
                    else
                    while (i < source.Length)
                    {
                        c = source[i];
                        if (!delim.Contains(c))
                        {
                            if (c == '<' || c == '>') break;
                            val += c;                         
                            i++;
                        }
                        else break;
                    }
                }
                // An empty name means there is nothing more to parse, so the loop stops even if
                // characters are left.
                if (attr == "") break;
                // When a name repeats, its first value is kept.
                if (!answer.ContainsKey(attr)) answer.Add(attr, val);
            } while (i < source.Length);
            return answer;
        }

        /// <summary>
        /// Returns the text inside each meta tag on a single line, after comments are removed; for
        /// &lt;meta charset="utf-8"&gt; the result is ' charset="utf-8"'.
        /// </summary>
        public static String[] GetMetaTags(String source)
        {
            var answer = new List<String>();
            source = Regex.Replace(source, "(<!--).*?(-->)", String.Empty, RegexOptions.IgnoreCase);
            // The tag must be written "<meta" followed by a space, and since '.' does not match
            // newlines, a tag that spans lines is not found.
            MatchCollection metaTags = Regex.Matches(source, "(<[Mm][Ee][Tt][Aa] ).*?(>)", RegexOptions.IgnoreCase);
            String tag;
            foreach (var mt in metaTags)
            {
                tag = mt.ToString();
                // Drops the five characters of "<meta" and the closing '>', and keeps the leading
                // space, which GetAttributes skips.
                answer.Add(tag.Substring(5, tag.Length - 6));
            }
            return answer.ToArray();
        }


        /// <summary>
        /// Reads the whole stream first, using length only as a buffer size hint, and then decodes
        /// it like FromByteArray.
        /// </summary>
        public static String FromByteStream(Stream stream, int length, String forcedEncoding)
        {
            byte[] content = ReadFully(stream, length);
            return FromByteArray(content, forcedEncoding);
        }

        /// <summary>
        /// The forced name is tried first, then a name found in the document, and UTF-8 is the last
        /// resort.
        /// </summary>
        public static String FromByteArray(byte[] content, String forcedEncoding)
        {
            Encoding htmlCharset;
            // Both an unknown name and a null name (ArgumentNullException derives from
            // ArgumentException) fall through to detection.
            try { htmlCharset = Encoding.GetEncoding(forcedEncoding); }
            catch (ArgumentException) {
                try { htmlCharset = Encoding.GetEncoding(DetectEncoding(content)); }
                catch (ArgumentException) { htmlCharset = Encoding.UTF8; }                
            }       
            // The character count is worked out first so that the array is sized exactly before
            // decoding, with flush set so no trailing bytes stay in the decoder.
            char[] htmlChars = new char[htmlCharset.GetDecoder().GetCharCount(content, 0, content.Length, true)];
            htmlCharset.GetDecoder().GetChars(content, 0, content.Length, htmlChars, 0, true);
            return new String(htmlChars);
        }

        /// <summary>
        /// Reads only the first 600 bytes as ASCII, where any non-ASCII byte becomes '?', which is
        /// enough to read an XML declaration or a meta charset tag.
        /// </summary>
        private static String DetectEncoding(byte[] content)
        {
            Encoding asciiCharset = Encoding.ASCII;
            int asciiLength = Math.Min(600, content.Length);
            char[] asciiChars = new char[asciiCharset.GetDecoder().GetCharCount(content, 0, asciiLength, true)];
            asciiCharset.GetDecoder().GetChars(content, 0, asciiLength, asciiChars, 0, true);
            String docBegin = new String(asciiChars);
            // Group 2 is the encoding name, because group 1 is the optional version attribute; for
            // <?xml version="1.0" encoding="utf-8"?> it gives utf-8, and the pattern needs "?>"
            // right after the encoding value.
            Match xmlEncodingMatch = Regex.Match(docBegin, @"<\?xml\s*(version\s*=\s*"".*?"")?\s*encoding=""(.*?)""\?>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (xmlEncodingMatch.Success) 
            {
                return xmlEncodingMatch.Groups[2].Captures[0].Value;
            } 
            // Matches only http-equiv written before content, with double quotes around the
            // content value and "text/html;" before the charset.
            xmlEncodingMatch = Regex.Match(docBegin, @"<meta\s+?http-equiv\s*?=\s*?""?Content-Type""?\s+content\s*?=\s*?""text/html;\s+?charset=\s*?(.*?)""", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (xmlEncodingMatch.Success)
            {
                return xmlEncodingMatch.Groups[1].Captures[0].Value;
            }
            // With no declaration found, it falls back to the system's default ANSI code page
            // name.
            return Encoding.Default.WebName;
        }

        /// <summary>
        /// Reads until Read returns 0 and returns exactly the bytes that were read.
        /// </summary>
        public static byte[] ReadFully(Stream stream, int expectedLength)
        {            
            // Any hint below 4096, including zero or a negative value, is replaced by 32768.
            if (expectedLength < 4096) expectedLength = 32768;
            byte[] buffer = new byte[expectedLength];
            int totalRead = 0;
            int read;
            int next;
            while ((read = stream.Read(buffer, totalRead, buffer.Length - totalRead)) > 0)
            {
                totalRead += read;
                // With a hint of 5000 and a 5000-byte stream the buffer fills exactly, so one byte
                // is probed to tell whether the stream has ended or the buffer must grow.
                if (totalRead == buffer.Length)
                {
                    next = stream.ReadByte();
                    // The stream ended exactly at the buffer size, so the full buffer is already
                    // the right length and is returned without copying.
                    if (next == -1) return buffer;
                    // Doubles the capacity and stores the probed byte so that it is not lost; for
                    // 5001 bytes it ends at index 5000 of a 10000-byte buffer, and 5001 bytes are
                    // copied out at the end.
                    byte[] readBuffer = new byte[2*buffer.Length];
                    Array.Copy(buffer, readBuffer, buffer.Length);
                    readBuffer[totalRead] = (byte)next;
                    buffer = readBuffer;                    
                    totalRead++;
                }
            }
            byte[] ret = new byte[totalRead];
            Array.Copy(buffer, ret, totalRead);
            return ret;
        }
    }
}
