/*
 * Small file helpers. A missing file is created empty and read as an empty set. Lines read from a
 * file become a set, so duplicate lines collapse. Whole-file writes replace content, and appends
 * add one line per item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CertDaemon
{
    public class FileUtil
    {
        public static HashSet<string> ReadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                // Disposing the returned stream releases the handle at once, so later reads and
                // appends can open the file.
                File.Create(path).Dispose();
                return new HashSet<string>();
            }

            var content = File.ReadAllLines(path);
            return content.ToHashSet();
        }
        public static void CreateCertificate(string path, string content)
        {
            File.WriteAllText(path, content);
        }
        public static void AddToFile(string path, IEnumerable<String> content)
        {
            File.AppendAllLines(path, content);
        }
    }
}
