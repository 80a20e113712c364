// Stand-in for PC.Core's INIParse: reads the value of a key in a section of an .INI file as Windows'
// GetPrivateProfileString does: names compared ignoring case, white space trimmed, one pair of surrounding
// double quotes removed, and String.Empty where the section or the key is missing.
using System;
using System.IO;

namespace PC.Core
{
    public class INIParse : IDisposable
    {
        private string[] m_lines;

        public INIParse(string fileName)
        {
            // Read once here, unlike GetPrivateProfileString, which reads the file on each call.
            m_lines = File.ReadAllLines(fileName);
        }

        public string readVaue(string section, string key)
        {
            bool inSection = false;
            foreach (string rawLine in m_lines)
            {
                string line = rawLine.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.IndexOf(']') > 0)
                {
                    inSection = String.Equals(line.Substring(1, line.IndexOf(']') - 1).Trim(), section, StringComparison.OrdinalIgnoreCase);
                }
                else if (inSection && !line.StartsWith(";") && equals > 0 &&
                    String.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    string value = line.Substring(equals + 1).Trim();
                    if (value.Length >= 2 && value.StartsWith("\"") && value.EndsWith("\""))
                    {
                        value = value.Substring(1, value.Length - 2);
                    }
                    return value;
                }
            }
            return String.Empty;
        }

        public void Dispose()
        {
            m_lines = null;
        }
    }
}
