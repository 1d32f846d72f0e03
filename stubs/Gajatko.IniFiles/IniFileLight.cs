// Small working replacement standing in for Gajatko.IniFiles.Light.IniFileLight of the Gajatko
// ini-file library: only the members this project calls. It reads an ini file into sections of
// keys and values and writes them back:
//   [section]
//   key=value
// Names and values are trimmed; lines starting with ';' or '#' are comments; a key given twice
// keeps its last value.
using System.Collections.Generic;
using System.IO;

namespace Gajatko.IniFiles.Light
{
    public class IniFileLight
    {
        private readonly Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>();

        public IniFileLight()
        {
        }

        /// <summary>Reads the file; a missing file throws.</summary>
        public IniFileLight(string path)
        {
            Dictionary<string, string> section = null;
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!sections.TryGetValue(name, out section))
                    {
                        section = new Dictionary<string, string>();
                        sections.Add(name, section);
                    }
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq < 0 || section == null)
                    continue;
                section[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }

        public Dictionary<string, Dictionary<string, string>> Sections
        {
            get { return sections; }
        }

        /// <summary>Writes every section with its keys, a blank line between sections.</summary>
        public void Save(string path)
        {
            using (StreamWriter writer = new StreamWriter(path))
            {
                bool first = true;
                foreach (KeyValuePair<string, Dictionary<string, string>> section in sections)
                {
                    if (!first)
                        writer.WriteLine();
                    first = false;
                    writer.WriteLine("[" + section.Key + "]");
                    foreach (KeyValuePair<string, string> value in section.Value)
                        writer.WriteLine(value.Key + "=" + value.Value);
                }
            }
        }
    }
}
