/*
 * Normalises text by turning line breaks and most full-width and ASCII symbols into commas. It
 * also maps the full-width exclamation mark to a Chinese full stop and full-width dollar to "$",
 * deletes ^ and ', then trims.
 */
namespace py.Utils
{
    public class FilterTextUtil
    {
        public static string filterText(string text)
        {
            // "\r\n" is replaced before "\r" and "\n", so one Windows line break gives one comma:
            // "a\r\nb" becomes "a,b". Replace is literal, so entries such as "[：]" match only that
            // exact bracketed text.
            return text.Replace("\r\n", ",").Replace("\r", ",").Replace("\n", ",").Replace("｀", ",").Replace("～", ",")
                .Replace("！", "。").Replace("@", ",").Replace("＃", ",").Replace("＄", "$")
                .Replace("……", ",").Replace("&", ",").Replace("＊", ",").Replace("《", ",").Replace("》", ",")
                .Replace("<", ",").Replace(">", ",").Replace("（", ",").Replace("）", ",").Replace("＋", ",")
                .Replace("—", ",").Replace("[：]", ",").Replace("？", ",").Replace("／", ",").Replace("｜", ",")
                .Replace("[《]", ",").Replace("[》]", ",").Replace("~", ",").Replace("!", ",").Replace("#", ",")
                .Replace("＆", ",").Replace("&", ",").Replace("^", "").Replace("'", "").Trim();
        }
    }
}
