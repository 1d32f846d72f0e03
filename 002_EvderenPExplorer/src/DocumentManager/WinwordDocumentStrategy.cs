using System;

namespace Evderen.PExplorer.DocumentManager
{
    class WinwordDocumentStrategy : DocumentStrategy
    {
        private static System.Drawing.Icon myIcon = null;
        private static string myIconName = "";
        private static string internetVersion = null;
        private static string desktopVersion = null;

        private static string InternetVersion
        {
            get
            {
                if( string.IsNullOrEmpty( internetVersion ) )
                {
                    internetVersion = "icon-DocInternet";
                    RegisterPng( internetVersion, Core.Resources.doc_internet );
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
                    desktopVersion = "icon-DocDesktop";
                    RegisterPng( desktopVersion, Core.Resources.doc_desktop );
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

        public WinwordDocumentStrategy()
        {
            if( WinwordDocumentStrategy.myIcon == null && OperatingSystem.IsWindows() ) // System.Drawing and WPF load only on Windows
            {
                WinwordDocumentStrategy.myIcon = Core.Resources.word16;
                WinwordDocumentStrategy.myIconName = "docIconName";
                RegisterIcon( WinwordDocumentStrategy.myIconName, WinwordDocumentStrategy.myIcon );
            }
        }

        public override bool IsExtensionCorrespondsContent( string file )
        {
            return true;
        }

        public override System.Drawing.Icon Icon
        {
            get { return WinwordDocumentStrategy.myIcon; }
        }

        public override string IconName
        {
            get { return WinwordDocumentStrategy.myIconName; }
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

        public override DocumentInfo GetDocumentInfo( string fromFile )
        {
            return new DocumentInfo( IFilter.FilterThread.Process( fromFile ) ?? "" );
        }

        public override DocumentType GetDocumentType()
        {
            return DocumentType.WordDocument;
        }
    }
}
