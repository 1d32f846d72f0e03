using System;

namespace Evderen.PExplorer.DocumentManager
{
    class PPointDocumentStrategy : DocumentStrategy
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
                    internetVersion = "icon-PptInternet";
                    RegisterPng( internetVersion, Core.Resources.ppt_internet );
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
                    desktopVersion = "icon-PptDesktop";
                    RegisterPng( desktopVersion, Core.Resources.ppt_desktop );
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

        public PPointDocumentStrategy()
        {
            if( PPointDocumentStrategy.myIcon == null && OperatingSystem.IsWindows() ) // System.Drawing and WPF load only on Windows
            {
                PPointDocumentStrategy.myIcon = Core.Resources.ppt16;
                PPointDocumentStrategy.myIconName = "pptIconName";
                RegisterIcon( PPointDocumentStrategy.myIconName, PPointDocumentStrategy.myIcon );
            }
        }

        public override bool IsExtensionCorrespondsContent( string file )
        {
            return true;
        }

        public override System.Drawing.Icon Icon
        {
            get { return PPointDocumentStrategy.myIcon; }
        }

        public override string IconName
        {
            get { return PPointDocumentStrategy.myIconName; }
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
            return DocumentType.PPointDocument;
        }
    }
}
