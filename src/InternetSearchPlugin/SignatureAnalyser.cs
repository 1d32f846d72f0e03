namespace Evderen.PExplorer.InternetSearchPlugin {
    /// <summary>
    /// Tells a downloaded document that is not a web page (an office document or a PDF) by its
    /// first bytes.
    /// </summary>
    internal static class SignatureAnalyser {
        private static readonly byte[][] signatures = {
            new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 }, // OLE2 compound file: doc, xls, ppt
            new byte[] { 0x50, 0x4B, 0x03, 0x04 }, // ZIP "PK\3\4": docx, xlsx, pptx
            new byte[] { 0x25, 0x50, 0x44, 0x46 } // "%PDF"
        };

        internal static bool IsOfficeDocument(byte[] firstBytes) {
            foreach (byte[] signature in signatures) {
                int i = 0;
                while (i < signature.Length && i < firstBytes.Length && firstBytes[i] == signature[i]) {
                    i++;
                }
                if (i == signature.Length) {
                    return true;
                }
            }
            return false;
        }
    }
}
