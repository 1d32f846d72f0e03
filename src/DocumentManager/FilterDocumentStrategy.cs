/*
 * Office documents whose text comes through the file's IFilter (Word, PowerPoint): icons from the
 * core resources, registered once per kind; an empty file can't be opened.
 */
using System;
using System.Collections.Generic;

namespace Evderen.PExplorer.DocumentManager
{
    abstract class FilterDocumentStrategy : DocumentStrategy
    {
        /// <summary>
        /// Static and keyed by kind, so every strategy of the same kind shares one icon, and each
        /// icon or PNG is created and registered once however many instances are built.
        /// </summary>
        private static readonly Dictionary<string, System.Drawing.Icon> icons = new Dictionary<string, System.Drawing.Icon>();
        private static readonly HashSet<string> registeredPngs = new HashSet<string>();

        private readonly string kind;
        private readonly DocumentType documentType;
        private readonly Func<System.Drawing.Bitmap> internetPng;
        private readonly Func<System.Drawing.Bitmap> desktopPng;

        /// <param name="kind">"Doc" gives the icon names "docIconName", "icon-DocInternet" and "icon-DocDesktop".</param>
        protected FilterDocumentStrategy( string kind, DocumentType documentType, Func<System.Drawing.Icon> icon,
                                          Func<System.Drawing.Bitmap> internetPng, Func<System.Drawing.Bitmap> desktopPng )
        {
            this.kind = kind;
            this.documentType = documentType;
            this.internetPng = internetPng;
            this.desktopPng = desktopPng;
            // On other systems nothing is stored for the kind, so Icon returns null and IconName
            // returns "".
            if( !icons.ContainsKey( kind ) && OperatingSystem.IsWindows() ) // System.Drawing and WPF load only on Windows
            {
                icons[kind] = icon();
                RegisterIcon( IconName, icons[kind] );
            }
        }

        private static string Png( string name, Func<System.Drawing.Bitmap> png )
        {
            // HashSet.Add returns true only the first time a name is added, so the bitmap factory
            // runs once per name. For example, kind "Doc" with the page type gives
            // "icon-DocInternet".
            if( registeredPngs.Add( name ) )
            {
                RegisterPng( name, png() );
            }
            return name;
        }

        public override string GetIconName( string type )
        {
            if( type == "EVDEREN::P-Navigator::Page" )
            {
                return Png( "icon-" + kind + "Internet", internetPng );
            }
            if( type == "EVDEREN::P-Navigator::Desktop::File" )
            {
                return Png( "icon-" + kind + "Desktop", desktopPng );
            }
            return base.GetIconName( type );
        }

        public override bool IsExtensionCorrespondsContent( string file )
        {
            return true;
        }

        public override System.Drawing.Icon Icon
        {
            get { return icons.ContainsKey( kind ) ? icons[kind] : null; }
        }

        public override string IconName
        {
            // Kind "Doc" gives "docIconName", the name the constructor registered the icon under.
            get { return icons.ContainsKey( kind ) ? kind.ToLowerInvariant() + "IconName" : ""; }
        }

        public override bool CanOpenFile( string file, out string errorMessage )
        {
            long size = GetFileLength( file );
            // A length of zero or less is rejected with the message "File is empty".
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
            // When the filter returns null, the document text becomes an empty string.
            return new DocumentInfo( IFilter.FilterThread.Process( fromFile ) ?? "" );
        }

        public override DocumentType GetDocumentType()
        {
            return documentType;
        }
    }
}
