/*
 * Packs and unpacks files by running the 7-Zip console executable as a hidden child process and
 * waiting for it to finish. The executable's path is checked once at construction. Each operation
 * builds a command line, starts the child in the executable's own folder and turns a nonzero exit
 * code into an ArchivatorExceprion. GetAllVolumeFiles lists the part files of a split archive.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Evderen.PExplorer.SevenZipWrapper
{
    public class SZipWrapper
    {
        public string SevenZipPath
        {
            get;
            private set;
        }

        public SZipWrapper(string sevenZipPath)
        {


            if(!File.Exists(sevenZipPath))
            {
                throw new Exception("7Zip not found in "+sevenZipPath);
            }

            SevenZipPath = sevenZipPath;
            
        }

        public void Compress(string inputFile, string outputFile, CompressionTypes compression, uint volumeSize)
        {
            // The first part of a split archive carries the suffix .001, so both the single-file
            // name and the first volume name are checked before anything is written.
            if (File.Exists(outputFile) || File.Exists(outputFile + ".001"))
            {
                throw new FileExists("such archive allready exist");
            }


            string args = BuildCompressionCommandString(inputFile, outputFile, compression, volumeSize);


            Process compress = new Process();


            ProcessStartInfo start = new ProcessStartInfo(SevenZipPath, args);

            start.WorkingDirectory = Path.GetDirectoryName(SevenZipPath);

            compress.StartInfo = start;



            compress.StartInfo.UseShellExecute = false;
            compress.StartInfo.RedirectStandardOutput = true;
            compress.StartInfo.RedirectStandardError = true;
            compress.StartInfo.CreateNoWindow = true;

            compress.Start();
            compress.BeginOutputReadLine();
            compress.BeginErrorReadLine();

            compress.WaitForExit();



            // Any nonzero exit code counts as failure, including 7-Zip's warning code 1.
            if (compress.ExitCode != 0)
            {
                throw new ArchivatorExceprion("Error while compressing the file");
            }
        }

        public void Decompress(string arhive, string extractPath)
        {
            Process extract = new Process();

            string args = BuildDecompessCommandString(arhive, extractPath);

            ProcessStartInfo start = new ProcessStartInfo(SevenZipPath, args);

            start.WorkingDirectory = Path.GetDirectoryName(SevenZipPath);

            extract.StartInfo = start;



            extract.StartInfo.UseShellExecute = false;
            extract.StartInfo.RedirectStandardOutput = true;
            extract.StartInfo.RedirectStandardError = true;
            extract.StartInfo.CreateNoWindow = true;

            extract.Start();
            extract.BeginOutputReadLine();
            extract.BeginErrorReadLine();

            extract.WaitForExit();

            if (extract.ExitCode != 0)
            {
                throw new ArchivatorExceprion("Error while decompressing the file");
            }

        }

        private static string BuildCompressionCommandString(string inputFile, string outputFile, CompressionTypes compression, uint volumeSize)
        {
            // Placeholders are replaced one at a time. For example, output out.7z, input data.bin,
            // GOOD and volumeSize 1024 give  a "<full path>\out.7z" "<full path>\data.bin" -mx=7
            // -v1024k, where the volume size is in kilobytes and both paths are resolved against
            // this process's current directory.
            string command = " a @arch @file @compType @volume";

            command = command.Replace("@arch", "\"" + Path.GetFullPath(outputFile) + "\"");

            command = command.Replace("@file", "\"" + Path.GetFullPath(inputFile) + "\"");

            command = command.Replace("@compType", "-mx=" + (int)compression);

            if (volumeSize != 0)
            {
                command = command.Replace("@volume", "-v" + volumeSize + "k");
            }
            else
            {
                // With volumeSize 0 the archive stays a single file.
                command = command.Replace("@volume", "");
            }

            return command;
        }

        private static string BuildDecompessCommandString(string arhive, string extractPath)
        {
            string command;

            if (!string.IsNullOrEmpty(extractPath))
            {
                // x extracts and keeps stored folder paths, and -o takes the target folder with no
                // space after it. -y answers every prompt with yes, so the hidden process never
                // waits for input and existing files are overwritten.
                command = " x " + "\"" + Path.GetFullPath(arhive) + "\"" + " -o" + "\"" + Path.GetFullPath(extractPath) + "\"" + " -y";
            }
            else
            {
                // Without a target folder the output lands in the child's working directory, which
                // is the 7-Zip executable's own folder.
                command = " x " + "\"" + Path.GetFullPath(arhive) + "\"" + " -y";
            }

            return command;
        }

        /// <summary>
        /// Each value is passed unchanged as the -mx compression level; NONE means the data is
        /// stored without compression.
        /// </summary>
        public enum CompressionTypes
        {
            NONE = 0,
            FASTEST = 1,
            FAST = 3,
            NORMAL = 5,
            GOOD = 7,
            BEST = 9
        }

        /// <summary>
        /// A plain file with the given name wins. Otherwise parts name.001, name.002 and so on are
        /// probed in order, and the search stops at the first gap. For backup.7z with only
        /// backup.7z.001 and backup.7z.002 present, both part names are returned. A missing .001
        /// yields an empty array, and if all 999 parts exist the bare name is returned.
        /// </summary>
        public static string[] GetAllVolumeFiles(string archive)
        {
            if (File.Exists(archive))
                return new string[] { archive };
            
            List<string> ls = new List<string>();

            for (int i = 1; i < 1000; i++)
            {
                string s = i.ToString();
                while (s.Length < 3) s = "0" + s;
                s = archive + "." + s;
                if (File.Exists(s))
                    ls.Add(s);
                else
                    return ls.ToArray();
            }

            return new string[] { archive };
        }
        
        public class ArchivatorExceprion : Exception
        {
            public ArchivatorExceprion() : base() { }
            public ArchivatorExceprion(string message) : base(message) { }
        }

        public class FileExists : Exception
        {
            public FileExists() : base() { }
            public FileExists(string message) : base(message) { }
        }
    }
}
