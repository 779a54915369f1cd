// Stand-in for the Pinyin4net library: the Mandarin readings of a Han character, read from the
// Unihan database (fields kMandarin, kHanyuPinyin, kXHC1983 and kTGHZ2013) of Debian's unicode-data package. The
// unpacked file is the UNIHAN_READINGS environment variable (default below); .ci/run unpacks it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Pinyin4net
{
    public static class PinyinHelper
    {
        static readonly Lazy<Dictionary<char, List<string>>> Readings = new Lazy<Dictionary<char, List<string>>>(Load);

        /// <summary>Every reading as lower-case pinyin with a tone number (ü as v, neutral tone 5); null if the character has none.</summary>
        public static string[] ToHanyuPinyinStringArray(char ch)
        {
            return Readings.Value.TryGetValue(ch, out var list) ? list.ToArray() : null;
        }

        static Dictionary<char, List<string>> Load()
        {
            string path = Environment.GetEnvironmentVariable("UNIHAN_READINGS") ?? "/usr/share/unicode/Unihan_Readings.txt";
            // Per character: the kMandarin readings first, then those of the dictionary fields.
            var raw = new Dictionary<char, string>();
            foreach (string line in File.ReadLines(path))
            {
                // U+884C<TAB>kHanyuPinyin<TAB>20811.060:háng,xìng,xíng,hàng,héng
                string[] fields = line.Split('\t');
                if (fields.Length < 3 || !line.StartsWith("U+") || fields[0].Length > 6)
                {
                    continue;
                }
                char ch = (char)Convert.ToInt32(fields[0].Substring(2), 16);
                raw.TryGetValue(ch, out string known);
                if (fields[1] == "kMandarin")
                {
                    raw[ch] = fields[2] + " " + known;
                }
                else if (fields[1] == "kHanyuPinyin" || fields[1] == "kXHC1983" || fields[1] == "kTGHZ2013")
                {
                    raw[ch] = known + " " + fields[2];
                }
            }
            var readings = new Dictionary<char, List<string>>();
            foreach (var entry in raw)
            {
                var list = new List<string>();
                foreach (string group in entry.Value.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    foreach (string reading in group.Substring(group.IndexOf(':') + 1).Split(','))
                    {
                        string numbered = ToneNumber(reading);
                        if (!list.Contains(numbered))
                        {
                            list.Add(numbered);
                        }
                    }
                }
                readings[entry.Key] = list;
            }
            return readings;
        }

        /// <summary>háng → hang2, lüè → lve4, le → le5.</summary>
        static string ToneNumber(string reading)
        {
            var letters = new StringBuilder();
            int tone = 5;
            foreach (char c in reading.Normalize(NormalizationForm.FormD))
            {
                switch (c)
                {
                    case '\u0304': tone = 1; break;
                    case '\u0301': tone = 2; break;
                    case '\u030C': tone = 3; break;
                    case '\u0300': tone = 4; break;
                    case '\u0308': letters[letters.Length - 1] = 'v'; break;
                    case '\u0302': break;
                    default: letters.Append(char.ToLowerInvariant(c)); break;
                }
            }
            return letters.ToString() + tone;
        }
    }
}
