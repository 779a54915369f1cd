/*
 * Holds one sample clip of a dubbing anchor: its degree, style, description, url and id. It also
 * keeps the owning anchor's name and icon, plus an srt flag and an emoticon image path.
 */
namespace py.Models
{
    public class DubbingAnchorSampleModel
    {
        public string degree { get; set; }
        public string desc { get; set; }
        public string name { get; set; }
        public string style { get; set; }
        public string url { get; set; }
        public string id { get; set; }
        public string anchorName { get; set; }
        public string icon { get; set; }
        public string issrt { get; set; }
        public string emoticon { get; set; }
        /// <summary>
        /// When no emoticon path is passed, a fixed relative image path under the Mood assets
        /// folder is stored instead.
        /// </summary>
        public DubbingAnchorSampleModel(
            string degree,
            string desc,
            string name,
            string style,
            string url,
            string id,
            string anchorName,
            string icon,
            string issrt,
            string emoticon = "../Assets/Images/Mood/.png"
            )
        {
            this.degree = degree;
            this.desc = desc;
            this.name = name;
            this.style = style;
            this.url = url;
            this.id = id;
            this.anchorName = anchorName;
            this.icon = icon;
            this.issrt = issrt;
            this.emoticon = emoticon;
        }
    }
}
