using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Growing.AuthorwareCore.Helpers
{
    /// <summary>
    /// INI文件读写 ([section] / key=value lines, UTF-8). Each call reads or rewrites the whole file,
    /// so several IniHelper objects on one file stay in step.
    /// </summary>
    public class IniHelper
    {
        private static readonly object locker = new object();

        /// <summary>
        /// INI文件路径
        /// </summary>
        public string FilePath { get; private set; }

        public IniHelper(string filePath)
        {
            FilePath = filePath;
        }

        /// <summary>
        /// 读取值; defaultValue when the section or key is missing.
        /// </summary>
        public string ReadString(string section, string key, string defaultValue)
        {
            lock (locker)
            {
                var lines = ReadLines();
                int index = FindKey(lines, section, key);
                if (index < 0)
                    return defaultValue;
                var line = lines[index];
                return line.Substring(line.IndexOf('=') + 1).Trim();
            }
        }

        /// <summary>
        /// 写入值; creates the file, the section and the key as needed.
        /// </summary>
        public void WriteString(string section, string key, string value)
        {
            lock (locker)
            {
                var lines = ReadLines();
                var entry = key + "=" + (value ?? string.Empty);
                int index = FindKey(lines, section, key);
                if (index >= 0)
                {
                    lines[index] = entry;
                }
                else
                {
                    int start = FindSection(lines, section);
                    if (start < 0)
                    {
                        lines.Add("[" + section + "]");
                        lines.Add(entry);
                    }
                    else
                    {
                        int end = start + 1;
                        while (end < lines.Count && !IsSection(lines[end]))
                            end++;
                        // after the section's last non-blank line
                        while (end > start + 1 && lines[end - 1].Trim().Length == 0)
                            end--;
                        lines.Insert(end, entry);
                    }
                }
                WriteLines(lines);
            }
        }

        /// <summary>
        /// 删除键
        /// </summary>
        public void DeleteKey(string section, string key)
        {
            lock (locker)
            {
                var lines = ReadLines();
                int index = FindKey(lines, section, key);
                if (index >= 0)
                {
                    lines.RemoveAt(index);
                    WriteLines(lines);
                }
            }
        }

        private List<string> ReadLines()
        {
            if (!File.Exists(FilePath))
                return new List<string>();
            return new List<string>(File.ReadAllLines(FilePath, Encoding.UTF8));
        }

        private void WriteLines(List<string> lines)
        {
            var dir = Path.GetDirectoryName(FilePath);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            File.WriteAllLines(FilePath, lines, Encoding.UTF8);
        }

        private static bool IsSection(string line)
        {
            var t = line.Trim();
            return t.StartsWith("[") && t.EndsWith("]");
        }

        private static int FindSection(List<string> lines, string section)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                if (IsSection(lines[i]) && string.Equals(lines[i].Trim().Trim('[', ']').Trim(), section, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        private static int FindKey(List<string> lines, string section, string key)
        {
            int start = FindSection(lines, section);
            if (start < 0)
                return -1;
            for (int i = start + 1; i < lines.Count && !IsSection(lines[i]); i++)
            {
                var line = lines[i];
                int eq = line.IndexOf('=');
                if (eq > 0 && !line.TrimStart().StartsWith(";") && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }
    }
}
