/*
 * Picks a per-format handler for a document, by file extension or by MIME type, and uses it to
 * decide whether the file can be previewed and to pull out its plain text and links. Each handler
 * returns a DocumentInfo, which merges links found in the text with links the handler supplies,
 * drops duplicates and renders them as a bare HTML page. Handlers keep their icons in static
 * fields and register them with ImageStorage once, on first construction or first request. A file
 * or type matching nothing gets DummyStrategy, which refuses previews and returns empty info.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using Evderen.PExplorer.Collections;
using System.Drawing.Imaging;
using Evderen.PExplorer.Controls.Util;
using Evderen.PExplorer.HTMLParser;

namespace Evderen.PExplorer.DocumentManager
{
    /// <summary>
    /// Helper class for document strategies.
    /// </summary>
    public class DocumentInfo
    {
        /// <summary>
        /// Text extracted from the document; the constructor scans it for links.
        /// </summary>
        public string plainText;
        /// <summary>
        /// For desktop part - links are not extracted,
        /// there are only links from metadata.
        /// For shore - links could be get from the document.
        /// </summary>
        public string[] links;
        /// <summary>
        /// HTML page listing every entry of links, built once by GenerateHtmlWithLinks in the
        /// constructor.
        /// </summary>
        public string htmlWithLinks;

        /// <summary>
        /// Resulting link order is the links found in plainText first, then the given links, each
        /// kept at its first occurrence after ClearLinks. A null links argument simply adds
        /// nothing.
        /// </summary>
        public DocumentInfo( string plainText, string[] links )
        {
            this.plainText = plainText;

            // The list returned by TextProcessor.GetLinks is extended in place with the given
            // links before de-duplication.
            var urlRegular = TextProcessor.GetLinks(plainText);
            if( links != null )
            {
                urlRegular.AddRange( links );
            }
            // work like dictionary - don't allow dublicates
            urlRegular = ClearLinks(urlRegular);

            // The array and the HTML are computed once here, so assigning the public links field
            // later leaves htmlWithLinks unchanged.
            this.links = urlRegular.ToArray();
            this.htmlWithLinks = GenerateHtmlWithLinks( this.links );
        }

        /// <summary>
        /// Returns a new list in which one trailing slash is cut from each link and later
        /// duplicates are dropped, compared case-sensitively, with first-seen order kept. Example:
        /// x/, x, y gives x, y. A link ending in two slashes keeps one of them, because only a
        /// single character is removed.
        /// </summary>
        private List<string> ClearLinks(List<string> additionalLinks)
        {
            var clearLinksList = new List<string>();
            for( int i = 0; i < additionalLinks.Count; i++ )
            {
                string link = additionalLinks[i];

                // sometimes url ends with "/" and sometimes not, so we need check it
                if( link.EndsWith( "/" ) )
                    link = link.Remove( link.Length - 1, 1 );
                if( !clearLinksList.Contains( link ) )
                    clearLinksList.Add( link );
            }
            return clearLinksList;
        }

        /// <summary>
        /// Same as passing null links: only links found in the text are kept.
        /// </summary>
        public DocumentInfo( string plainText )
            : this( plainText, null )
        {
        }

        /// <summary>
        /// Empty info with no text, no links and an empty string rather than a page for
        /// htmlWithLinks; DummyStrategy returns this.
        /// </summary>
        public DocumentInfo()
        {
            this.htmlWithLinks = "";
            this.links = new string[0];
            this.plainText = "";
        }

        /// <summary>
        /// Wraps each link in an anchor whose href and visible text are both the link itself,
        /// follows each anchor with an empty paragraph as a spacer, and places the whole sequence
        /// inside a bare html and body shell. Example: links a and b give anchor a, empty
        /// paragraph, anchor b, empty paragraph. An empty array gives an empty body.
        /// </summary>
        public static string GenerateHtmlWithLinks( string[] links )
        {
            const string HrefPattern = "<a href=\"%LINK%\">%LINK%</a>";
            const string ParagraphPattern = "<p> </p>";
            const string HtmlPattern = @"<html><head></head><body>%BODY%</body></html>";

            string links_html = "";
            foreach( string link in links )
            {
                links_html += HrefPattern.Replace( "%LINK%", link );
                // empty paragraph
                links_html += ParagraphPattern;
            }

            return HtmlPattern.Replace( "%BODY%", links_html );
        }
    }

    /// <summary>
    /// Base abstract class for Strategy pattern.
    /// Idea: for each file will be created the strategy corresponding to the file's type.
    /// Strategy will:
    /// - initialize its Icon and Icon's name
    /// - register icon resource in the global storage
    /// - return icon's names by given type
    /// - extract document's information
    /// </summary>
    public abstract class DocumentStrategy
    {
        /// <summary>
        /// Format reported by GetDocumentType; DummyStrategy reports Junk.
        /// </summary>
        public enum DocumentType
        {
            WordDocument,
            ExcelDocument,
            PPointDocument,
            PdfDocument,
            HTMLDocument,
            Junk
        }   

        /// <summary>
        /// Reads fromFile and returns its text and links; each format supplies its own extraction.
        /// </summary>
        public abstract DocumentInfo GetDocumentInfo( string fromFile );

        /// <summary>
        /// Extension lists used by DocumentStrategyFromUri. Every entry starts with a dot, so a
        /// name that merely ends in the same letters, such as xpdf, does not match.
        /// </summary>
        private static string[] wordExt = new string[] { ".doc", ".docx", ".docm", ".dot", ".dotx", ".dotm", ".rtf" };
        private static string[] txtExt = new string[] { ".txt" };
        private static string[] excelExt = new string[] { ".xls", ".xlt", ".xlsx", ".xlsm", ".xltx", ".xltm", ".xlsb" };
        private static string[] ppointExt = new string[] { ".ppt", ".pps", ".ppsx", ".pptx", ".pptm", ".ppsm", ".potx", ".potm" };
        private static string[] pdfExt = new string[] { ".pdf" };
        private static string[] htmlExt = new string[] { ".html", ".htm", ".mht" };
        /// <summary>
        /// Holds the same 27 extensions as the six lists above combined. An extension added to one
        /// of those lists must also be added here, or IsSupportedDocument and
        /// DocumentStrategyFromUri will disagree about that file.
        /// </summary>
        private static string[] allExt = new string[] { ".doc", ".docx", ".docm", ".dot", ".dotx", ".dotm", ".rtf", ".txt", ".xls", ".xlt", ".xlsx", ".xlsm", ".xltx", ".xltm", ".xlsb", ".ppt", ".pps", ".ppsx", ".pptx", ".pptm", ".ppsm", ".potx", ".potm", ".pdf", ".html", ".htm", ".mht" };

        public abstract System.Drawing.Icon Icon
        {
            get;
        }
        public abstract string IconName { get; }
        public abstract DocumentType GetDocumentType();
        /// <summary>
        /// Returns false with a user-facing reason in errorMessage when the file should not be
        /// previewed; on success, every handler here sets errorMessage to an empty string.
        /// </summary>
        public abstract bool CanOpenFile( string file, out string errorMessage );
        /// <summary>
        /// The default ignores type and returns IconName. The text, PDF and spreadsheet handlers
        /// override it to return separate images for the page type and the desktop-file type.
        /// </summary>
        public virtual string GetIconName( string type )
        {
            return IconName;
        }
        /// <summary>
        /// Every handler here returns a constant: DummyStrategy returns false and the rest return
        /// true.
        /// </summary>
        public abstract bool IsExtensionCorrespondsContent( string file );
        /// <summary>
        /// Status text about content extraction; only PdfStrategy overrides it.
        /// </summary>
        public virtual string GetIFilterInfo()
        {
            return "No information available.";
        }

        /// <summary>
        /// True when uri ends with one of the extensions, ignoring case, so Report.PDF matches
        /// .pdf. A query string or fragment after the extension prevents a match.
        /// </summary>
        private static bool CheckExtension(string uri, string[] extensions)
        {
            return extensions.Contains(x => uri.EndsWith(x, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// True exactly for the paths that get a handler other than DummyStrategy from
        /// DocumentStrategyFromUri, as long as allExt mirrors the separate lists.
        /// </summary>
        public static bool IsSupportedDocument( string path )
        {
            return CheckExtension( path, allExt );
        }

        /// <summary>
        /// Create an appropriate strategy depending on given file.
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static DocumentStrategy DocumentStrategyFromUri( string uri )
        {
            // by file extension
            if( CheckExtension( uri, htmlExt ) )
            {
                // The first list that matches wins. Each extension has one dot, at its start, so a
                // path can match only its final segment and the order of checks does not change
                // the result. Example: a.xlsx fails the HTML, word, text, PDF and slide lists and
                // gets ExcelStrategy, while a.zip falls through to DummyStrategy.
                return new HtmlDocumentStrategy();
            }
            if( CheckExtension( uri, wordExt ) )
            {
                return new WinwordDocumentStrategy();
            }
            if( CheckExtension( uri, txtExt ) )
            {
                return new PlainTextStrategy();
            }
            if( CheckExtension( uri, pdfExt ) )
            {
                return new PdfStrategy();
            }
            if( CheckExtension( uri, ppointExt ) )
            {
                return new PPointDocumentStrategy();
            }
            if( CheckExtension( uri, excelExt ) )
            {
                return new ExcelStrategy();
            }
            return new DummyStrategy();
        }

        /// <summary>
        /// Compares mime by exact, case-sensitive equality, so a value carrying parameters, such as
        /// text/html; charset=utf-8, or written in upper case gets DummyStrategy. Three
        /// word-processor types, including text/rtf, map to WinwordDocumentStrategy.
        /// </summary>
        public static DocumentStrategy DocumentStrategyFromMime( string mime )
        {
            if( mime == "text/html" )
                return new HtmlDocumentStrategy();
            if( mime == "application/pdf" )
                return new PdfStrategy();
            if( mime == "application/msword" || mime == "application/vnd.ms-word" || mime == "text/rtf" )
                return new WinwordDocumentStrategy();
            if( mime == "application/vnd.ms-powerpoint" )
                return new PPointDocumentStrategy();
            if( mime == "application/vnd.ms-excel" )
                return new ExcelStrategy();
            if( mime == "text/plain" )
                return new PlainTextStrategy();
            return new DummyStrategy();
        }

        /// <summary>
        /// Returns the size in bytes, or 0 when the file does not exist. Other exceptions from
        /// FileInfo propagate to the caller. Each CanOpenFile here treats 0 as an empty file.
        /// </summary>
        public static long GetFileLength( string file )
        {
            long length = -1;
            try
            {
                var fileInfo = new FileInfo(file);
                length = fileInfo.Length;
            }
            catch( System.IO.FileNotFoundException )
            {
                length = 0;
            }
            return length;
        }

        /// <summary>
        /// The associated icon is read from an existing file, so a throwaway file with the wanted
        /// extension is written to the temp folder, queried and then deleted. ChangeExtension
        /// accepts the extension with or without its leading dot.
        /// </summary>
        protected static Icon GetIconByExtension( string extension )
        {
            // problem is gettting icons
            string tmp = System.IO.Path.Combine( System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName() );
            tmp = System.IO.Path.ChangeExtension( tmp, extension );
            System.IO.File.WriteAllText( tmp, "dummy" );
            var icon = Icon.ExtractAssociatedIcon( tmp );
            System.IO.File.Delete( tmp );
            return icon;
        }

        /// <summary>
        /// Stores the icon in the shared ImageStorage under name so it can be looked up by that
        /// name; RegisterPng does the same for a bitmap.
        /// </summary>
        protected static void RegisterIcon( string name, Icon icon )
        {
            ImageStorage.AddSource( name, ImageStorage.GetImageSourceIcon( icon ) );
        }

        protected static void RegisterPng( string name, System.Drawing.Bitmap icon )
        {
            ImageStorage.AddSource( name, ImageStorage.GetImageSourcePng( icon ) );
        }
    }

    /// <summary>
    /// Dumb strategy for avoid checks of null - nothing happens.
    /// </summary>
    class DummyStrategy : DocumentStrategy
    {

        public override bool IsExtensionCorrespondsContent(string file)
        {
            return false;
        }


        /// <summary>
        /// No icon, and IconName is null, which is also what the base GetIconName returns for every
        /// type.
        /// </summary>
        public override System.Drawing.Icon Icon
        {
            get { return null; }
        }

        public override string IconName
        {
            get { return null; }
        }

        /// <summary>
        /// Always refuses, so callers get this message instead of a preview.
        /// </summary>
        public override bool CanOpenFile( string file, out string errorMessage )
        {
            errorMessage = "Cannot preview this file";
            return false;
        }

        public override DocumentInfo GetDocumentInfo( string fromFile )
        {
            return new DocumentInfo();
        }

        public override DocumentType GetDocumentType()
        {
            return DocumentType.Junk;
        }
    }

    /// <summary>
    /// Handles .html, .htm and .mht paths and the text/html MIME type. It has no icon, so Icon and
    /// IconName are null.
    /// </summary>
    class HtmlDocumentStrategy : DocumentStrategy
    {
        public override bool IsExtensionCorrespondsContent(string file)
        {
            return true;
        }


        public override System.Drawing.Icon Icon
        {
            get { return null; }
        }

        public override string IconName
        {
            get { return null; }
        }

        /// <summary>
        /// Refuses missing or zero-length files; the text and PDF handlers use the same size test.
        /// </summary>
        public override bool CanOpenFile( string file, out string errorMessage )
        {
            long size = GetFileLength( file );
            if( size <= 0 )
            {
                errorMessage = "File is empty";
                return false;
            }
            errorMessage = "";
            return true;
        }

        public override DocumentInfo GetDocumentInfo( string fromFile )
        {
            // The raw bytes are turned into markup by HTMLParser.FromByteArray, with an empty
            // string as its second argument.
            byte[] content = System.IO.File.ReadAllBytes( fromFile );
            string html = HTMLParser.HTMLParser.FromByteArray( content, "" );
            string[] urlsWithLinksAttrib = null;
            // new Uri needs an absolute path, so a relative fromFile throws UriFormatException.
            // The file's absolute URI is passed to GetLinksDirty together with the markup.
            Uri fromUri = new Uri( fromFile );
            urlsWithLinksAttrib = HTMLParser.HTMLParser.GetLinksDirty( html, fromUri.AbsoluteUri );
            // The tag-free text goes into DocumentInfo, which scans it for more links and merges
            // them with the extracted ones.
            StrippedHTML strippedHtml = HTMLParser.HTMLParser.StripHTML( html );
            return new DocumentInfo( strippedHtml.ToString(), urlsWithLinksAttrib );
        }

        public override DocumentType GetDocumentType()
        {
            return DocumentType.HTMLDocument;
        }
    }

    class PlainTextStrategy : DocumentStrategy
    {
        /// <summary>
        /// Shared by all instances: set once by the first constructor on Windows, and left null
        /// with an empty name on other platforms.
        /// </summary>
        private static System.Drawing.Icon myIcon = null;
        private static string myIconName = "";

        private static string internetVersion = null;
        private static string desktopVersion = null;

        /// <summary>
        /// Registers the PNG under its name the first time it is read and returns the cached name
        /// afterwards, so the image is added to ImageStorage only once.
        /// </summary>
        private static string InternetVersion
        {
            get
            {
                if( string.IsNullOrEmpty( internetVersion ) )
                {
                    internetVersion = "icon-TxtInternet";
                    RegisterPng( internetVersion, Evderen.PExplorer.Core.Resources.txt_internet );
                }
                return internetVersion;
            }
        }

        private static string DesktopVersion
        {
            get
            {
                if( string.IsNullOrEmpty( desktopVersion ) )
                {
                    desktopVersion = "icon-TxtDesktop";
                    RegisterPng( desktopVersion, Core.Resources.txt_desktop );
                }
                return desktopVersion;
            }
        }

        /// <summary>
        /// Chooses the image by the item type string: the page type gets the internet image, the
        /// desktop-file type gets the desktop image, and anything else gets IconName from the base.
        /// Example: passing the desktop-file string registers and returns icon-TxtDesktop.
        /// </summary>
        public override string GetIconName( string type )
        {
            if( type == "EVDEREN::P-Navigator::Page" )
            {
                return InternetVersion;
            }
            if( type == "EVDEREN::P-Navigator::Desktop::File" )
            {
                return DesktopVersion;
            }
            return base.GetIconName( type );
        }

        public PlainTextStrategy()
        {
            // Checking the shared icon means registration happens for the first instance only. On
            // other platforms nothing is loaded and Icon stays null.
            if( PlainTextStrategy.myIcon == null && OperatingSystem.IsWindows() ) // System.Drawing and WPF load only on Windows
            {
                PlainTextStrategy.myIcon = Core.Resources.txt16;
                PlainTextStrategy.myIconName = "txtIconName";
                RegisterIcon( PlainTextStrategy.myIconName, PlainTextStrategy.myIcon );
            }
        }

        public override bool IsExtensionCorrespondsContent(string file)
        {
            return true;
        }

        public override System.Drawing.Icon Icon
        {
            get { return PlainTextStrategy.myIcon; }
        }

        public override string IconName
        {
            get { return PlainTextStrategy.myIconName; }
        }

        public override bool CanOpenFile( string file, out string errorMessage )
        {
            long size = GetFileLength( file );
            if( size <= 0 )
            {
                errorMessage = "File is empty";
                return false;
            }
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Reads the whole file as text and passes an empty extra-link array, so only links written
        /// in the text end up in the result.
        /// </summary>
        public override DocumentInfo GetDocumentInfo( string fromFile )
        {
            string content = System.IO.File.ReadAllText( fromFile );
            return new DocumentInfo( content, new string[0] );
        }

        public  override DocumentType GetDocumentType()
        {
            return DocumentType.WordDocument;
        }
    }

    class PdfStrategy : DocumentStrategy
    {
        private static System.Drawing.Icon myIcon = null;
        private static string myIconName = "";
        private static string internetVersion = null;
        private static string desktopVersion = null;
        /// <summary>
        /// Result of the most recent extraction, shared by all instances. It starts true, turns
        /// false when the filter returns null, and turns true again on the next non-null result.
        /// </summary>
        private static bool _ifilterEnabled = true;
        private static string InternetVersion
        {
            get
            {
                if( string.IsNullOrEmpty( internetVersion ) )
                {
                    internetVersion = "icon-PdfInternet";
                    RegisterPng( internetVersion, Core.Resources.pdf_internet );
                }
                return internetVersion;
            }
        }

        private static string DesktopVersion
        {
            get
            {
                if( string.IsNullOrEmpty( desktopVersion ) )
                {
                    desktopVersion = "icon-PdfDesktop";
                    RegisterPng( desktopVersion, Core.Resources.pdf_desktop );
                }
                return desktopVersion;
            }
        }

        public override string GetIconName( string type )
        {
            if( type == "EVDEREN::P-Navigator::Page" )
            {
                return InternetVersion;
            }
            if( type == "EVDEREN::P-Navigator::Desktop::File" )
            {
                return DesktopVersion;
            }
            return base.GetIconName( type );
        }

        public PdfStrategy()
        {
            if( PdfStrategy.myIcon == null && OperatingSystem.IsWindows() ) // System.Drawing and WPF load only on Windows
            {
                PdfStrategy.myIcon = Core.Resources.pdf16;
                PdfStrategy.myIconName = "pdfIconName";
                RegisterIcon( PdfStrategy.myIconName, PdfStrategy.myIcon );
            }
        }

        public override bool IsExtensionCorrespondsContent(string file)
        {
            return true;
        }

        public override System.Drawing.Icon Icon
        {
            get { return PdfStrategy.myIcon; }
        }

        public override string IconName
        {
            get { return PdfStrategy.myIconName; }
        }

        public override bool CanOpenFile( string file, out string errorMessage )
        {
            long size = GetFileLength( file );
            if( size <= 0 )
            {
                errorMessage = "File is empty";
                return false;
            }
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Reports the outcome of the last GetDocumentInfo call on any instance rather than
        /// checking the system, and says enabled before any extraction has run.
        /// </summary>
        public override string GetIFilterInfo()
        {
            if( _ifilterEnabled )
                return "IFilter is enabled.";
            return "IFilter for Pdf documets is not installed or doesn't work properly. You can install Foxit IFilter - http://www.foxitsoftware.com/pdf/ifilter/";
        }

        public override DocumentInfo GetDocumentInfo( string fromFile )
        {
            // A null result counts as failure: the text becomes empty and the shared flag is
            // cleared. An empty but non-null string still counts as success.
            string content = IFilter.FilterThread.Process(fromFile);
            if( content == null )
            {
                content = "";
                _ifilterEnabled = false;
            }
            else
            {
                _ifilterEnabled = true;
            }
            return new DocumentInfo( content );
        }

        public  override DocumentType GetDocumentType()
        {
            return DocumentType.PdfDocument;
        }
    }

    class ExcelStrategy : DocumentStrategy
    {
        private static ExcelInfoExtractor excelInfoExtractor = new ExcelInfoExtractor();

        private static System.Drawing.Icon myIcon = null;
        private static string myIconName = "";
        private static string internetVersion = null;
        private static string desktopVersion = null;

        /// <summary>
        /// Version of the spreadsheet application, read once in the static constructor; CanOpenFile
        /// uses it to decide whether the extractor may be used.
        /// </summary>
        private static OfficeChecker.eOfficeVersion excelVersion = OfficeChecker.eOfficeVersion.eOfficeVersion_Unknown;

        private static string InternetVersion
        {
            get
            {
                if( string.IsNullOrEmpty( internetVersion ) )
                {
                    internetVersion = "icon-XlsInternet";
                    RegisterPng( internetVersion, Core.Resources.xls_internet );
                }
                return internetVersion;
            }
        }

        private static string DesktopVersion
        {
            get
            {
                if( string.IsNullOrEmpty( desktopVersion ) )
                {
                    desktopVersion = "icon-XlsDesktop";
                    RegisterPng( desktopVersion, Core.Resources.xls_desktop );
                }
                return desktopVersion;
            }
        }

        public override string GetIconName( string type )
        {
            if( type == "EVDEREN::P-Navigator::Page" )
            {
                return InternetVersion;
            }
            if( type == "EVDEREN::P-Navigator::Desktop::File" )
            {
                return DesktopVersion;
            }
            return base.GetIconName( type );
        }

        /// <summary>
        /// Runs once, before the type is first used, so the icon registration and the version probe
        /// happen a single time for the whole process.
        /// </summary>
        static ExcelStrategy()
        {
            if( OperatingSystem.IsWindows() ) // System.Drawing and WPF load only on Windows
            {
                ExcelStrategy.myIcon = Core.Resources.xls16;
                ExcelStrategy.myIconName = "xlsIconName";
                RegisterIcon( ExcelStrategy.myIconName, ExcelStrategy.myIcon );
            }

            excelInfoExtractor = new ExcelInfoExtractor();
            excelVersion =
            OfficeChecker.GetApplicationVersion( OfficeChecker.eOfficeApp.eOfficeApp_Excel );
        }

        public override bool IsExtensionCorrespondsContent(string file)
        {
            return true;
        }

        public override System.Drawing.Icon Icon
        {
            get { return ExcelStrategy.myIcon; }
        }

        public override string IconName
        {
            get { return ExcelStrategy.myIconName; }
        }

        /// <summary>
        /// Besides the size test, this depends on the detected version: .xlsx files need exactly
        /// the 2007 value, and every file fails when the version is Unknown. Example: with Unknown,
        /// a.xlsx gets the 2007 message from the first check, and a.xls gets the 2003 message from
        /// the second.
        /// </summary>
        public override bool CanOpenFile( string file, out string errorMessage )
        {
            long size = GetFileLength( file );
            if( size <= 0 )
            {
                errorMessage = "File is empty";
                return false;
            }
            // The suffix test is case-sensitive, so A.XLSX skips this branch and is judged only by
            // the Unknown check.
            if( file.EndsWith( ".xlsx" ) )
            {
                if( ExcelStrategy.excelVersion != OfficeChecker.eOfficeVersion.eOfficeVersion_2007 )
                {
                    errorMessage = "Microsoft Excel 2007 or higher should be installed to preview this file";
                    return false;
                }
            }
            if( ExcelStrategy.excelVersion == OfficeChecker.eOfficeVersion.eOfficeVersion_Unknown )
            {
                errorMessage = "Microsoft Excel 2003 or higher should be installed to preview this file";
                return false;
            }
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Overload for callers that need only the yes or no answer and discard the message.
        /// </summary>
        private bool CanOpenFile( string file )
        {
            string errorMessage;
            return CanOpenFile( file, out errorMessage );
        }

        public override DocumentInfo GetDocumentInfo( string fromFile )
        {
            // When the version check passes, the extractor does the work. Otherwise the filter's
            // text is used, and a null result becomes empty text.
            if( CanOpenFile( fromFile ) )
            {
                return excelInfoExtractor.GetDocumentInfo(fromFile);
            }
            string plainWords = IFilter.FilterThread.Process( fromFile ) ?? "";
            return new DocumentInfo( plainWords );
        }

        public  override DocumentType GetDocumentType()
        {
            return DocumentType.ExcelDocument;
        }
    }
}
