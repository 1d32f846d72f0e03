// Plain stand-in for the C4F preview-handler host control, which shows a file through the
// Windows shell preview handlers. This one keeps FilePath and shows the file's name.
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace C4F.DevKit.PreviewHandler.PreviewHandlerHost
{
    public class PreviewHandlerHostControl : Control
    {
        private string filePath;

        /// <summary>
        /// The file shown; setting it repaints the control with the file's name.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string FilePath
        {
            get { return filePath; }
            set
            {
                filePath = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The host loads the registered preview handler types here; the stand-in has none.
        /// </summary>
        public static void PreloadTypes()
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!string.IsNullOrEmpty(filePath))
                TextRenderer.DrawText(e.Graphics, Path.GetFileName(filePath), Font, ClientRectangle, ForeColor,
                                      TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
