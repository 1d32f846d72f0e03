/*
 * Turns System.Drawing bitmaps and icons into WPF image sources by writing them to memory streams
 * that WPF decodes. It also loads images from relative URIs and keeps a static name-to-source
 * registry shared by every caller of the class.
 */
using System.Drawing;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System;

namespace Evderen.PExplorer.Controls.Util
{
    public class ImageStorage
    {
        private static Dictionary<string, ImageSource> sources = new Dictionary<string, ImageSource>();

        #region bitmap' getters

        public static System.Windows.Controls.Image GetImagePng( Bitmap bmp )
        {
            return new System.Windows.Controls.Image { Source = GetImageSourcePng( bmp ) };
        }

        public static ImageSource GetImageSourcePng( Bitmap bmp )
        {
            return GetImageSourceFormat( bmp, ImageFormat.Png );
        }

        /// <summary>
        /// The bitmap is encoded in the given format into memory, and BitmapFrame decodes that
        /// stream into a WPF source.
        /// </summary>
        public static ImageSource GetImageSourceFormat( Bitmap bmp, ImageFormat format )
        {
            MemoryStream ms = new MemoryStream();
            bmp.Save( ms, format );
            return BitmapFrame.Create( ms );
        }

        public static ImageSource GetImageSourceIcon( Icon ico )
        {
            MemoryStream ms = new MemoryStream();
            ico.Save( ms );
            return BitmapFrame.Create( ms );
        }

        #endregion

        #region path getters

        /// <summary>
        /// Example of URI: "/Resources/Buttons/back_normal.png"
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static ImageSource GetImageSourcePath( string path )
        {
            var source = new BitmapImage();
            source.BeginInit();
            // The path is read as a relative URI, as in the example above.
            source.UriSource = new Uri( path, UriKind.Relative );
            source.EndInit();

            return source;
        }

        #endregion

        #region array of sources

        public static ImageSource GetSource( string name )
        {
            // An unknown name gives null rather than an exception.
            if( sources.ContainsKey( name ) )
                return sources[name];
            return null;
        }

        public static void AddSource( string name, ImageSource src )
        {
            // The indexer replaces any source already stored under the name, so a duplicate name
            // does not throw.
            sources[name] = src;
        }

        public static bool ContainsSource( string name )
        {
            return sources.ContainsKey( name );
        }

        #endregion
    }
}
