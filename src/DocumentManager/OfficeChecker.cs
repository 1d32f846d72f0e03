/*
 * Which version of an Office application is installed, read from the CurVer of its ProgId in
 * HKEY_CLASSES_ROOT (e.g. "Excel.Application.12"). Unknown where there is no Windows registry.
 */
using System;
using Microsoft.Win32;

namespace Evderen.PExplorer.DocumentManager
{
    static class OfficeChecker
    {
        public enum eOfficeApp
        {
            eOfficeApp_Word,
            eOfficeApp_Excel,
            eOfficeApp_Outlook,
            eOfficeApp_Access,
            eOfficeApp_PowerPoint
        }

        public enum eOfficeVersion
        {
            eOfficeVersion_Unknown,
            eOfficeVersion_95,
            eOfficeVersion_97,
            eOfficeVersion_2000,
            eOfficeVersion_XP,
            eOfficeVersion_2003,
            eOfficeVersion_2007
        }

        private static readonly string[] progIds = { "Word.Application", "Excel.Application", "Outlook.Application", "Access.Application", "PowerPoint.Application" };

        /// <summary>
        /// Major version 7 is 95, 8 is 97, ... 11 is 2003; 12 and later count as 2007.
        /// </summary>
        public static eOfficeVersion GetApplicationVersion( eOfficeApp app )
        {
            if( !OperatingSystem.IsWindows() )
                return eOfficeVersion.eOfficeVersion_Unknown;
            using( var key = Registry.ClassesRoot.OpenSubKey( progIds[(int)app] + @"\CurVer" ) )
            {
                string curVer = key == null ? null : key.GetValue( null ) as string;
                int major;
                if( curVer == null || !int.TryParse( curVer.Substring( curVer.LastIndexOf( '.' ) + 1 ), out major ) || major < 7 )
                    return eOfficeVersion.eOfficeVersion_Unknown;
                return (eOfficeVersion)Math.Min( major - 6, (int)eOfficeVersion.eOfficeVersion_2007 );
            }
        }
    }
}
