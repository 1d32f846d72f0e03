/*
 * Runs SZipWrapper against the 7z console program at a fixed path, working in a fresh folder under
 * the current directory that Dispose removes. One test compresses a file given by a path relative
 * to the current folder and extracts it again. The other builds an uncompressed archive of 3000
 * files, spoils its stored data, and requires Decompress to end within a minute with
 * ArchivatorExceprion.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Evderen.PExplorer.SevenZipWrapper;
using Xunit;

namespace Evderen.PExplorer.Tests
{
    /// <summary>Runs the 7-Zip console program that Debian's p7zip-full installs.</summary>
    public class SevenZipTests : IDisposable
    {
        private const string SevenZip = "/usr/bin/7z";
        // under the current folder, so that a path relative to it can be given
        private readonly string dir = Path.Combine(Environment.CurrentDirectory, "sevenzip-" + Guid.NewGuid().ToString("N"));

        public SevenZipTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ARelativeInputIsCompressedFromTheCallersFolder()
        {
            SZipWrapper zip = new SZipWrapper(SevenZip);
            string input = Path.Combine(dir, "notes.txt");
            File.WriteAllText(input, "packed and unpacked");
            string archive = Path.Combine(dir, "notes.7z");

            // Only the input is relative; the archive path is absolute.
            zip.Compress(Path.GetRelativePath(Environment.CurrentDirectory, input), archive, SZipWrapper.CompressionTypes.NORMAL, 0);
            zip.Decompress(archive, Path.Combine(dir, "out"));

            Assert.Equal("packed and unpacked", File.ReadAllText(Path.Combine(dir, "out", "notes.txt")));
        }

        [Fact]
        public async Task ADamagedArchiveOfManyEntriesFailsInsteadOfHanging()
        {
            SZipWrapper zip = new SZipWrapper(SevenZip);
            string data = Path.Combine(dir, "data");
            Directory.CreateDirectory(data);
            int stored = 0;
            // The long names and many entries make the error output large; stored sums the text
            // lengths, which for this ASCII text equal the byte counts.
            for (int i = 0; i < 3000; i++)
            {
                string text = "entry number " + i;
                File.WriteAllText(Path.Combine(data, "an entry with a rather long name " + i + ".txt"), text);
                stored += text.Length;
            }
            string archive = Path.Combine(dir, "data.7z");
            // With NONE the file texts are stored as they are, so the stored bytes fill the range
            // flipped below; "entry number 0", for example, adds 14 bytes.
            zip.Compress(data, archive, SZipWrapper.CompressionTypes.NONE, 0);
            // the stored entries follow the 32-byte start header; spoiling them gives every entry
            // a CRC error line, far more output than a pipe holds
            byte[] bytes = File.ReadAllBytes(archive);
            // XOR with 0xFF flips every bit of each stored byte.
            for (int i = 32; i < 32 + stored; i++)
                bytes[i] ^= 0xFF;
            File.WriteAllBytes(archive, bytes);

            // The extraction runs on a pool thread so the test can stop waiting if it hangs.
            Task extract = Task.Run(() => zip.Decompress(archive, Path.Combine(dir, "out")));

            // WhenAny returns whichever task ends first; if the one-minute delay wins, extraction
            // counts as hung.
            Assert.Same(extract, await Task.WhenAny(extract, Task.Delay(TimeSpan.FromMinutes(1))));
            // Having ended, the extraction must fail with the wrapper's own exception rather than
            // finish normally.
            await Assert.ThrowsAsync<SZipWrapper.ArchivatorExceprion>(() => extract);
        }
    }
}
