/*
 * Holds one anchor's display data as plain strings: id, name, icon and a flag, with emotion name,
 * degree and style for emotion variants. Nothing here checks or parses the values.
 */
using Newtonsoft.Json.Linq;
using System.Windows.Controls;
using static System.Net.Mime.MediaTypeNames;
using System.Windows;

namespace py.Models
{
    public class AnchorModel
    {
        public string id { get; set; }
        public string name { get; set; }
        public string icon { get; set; }
        public string issvip { get; set; }
        public string isEmotion { get; set; }
        public string emotionName { get; set; }
        public string degree { get; set; }
        public string style { get; set; }
        /// <summary>
        /// Only id, name, icon and issvip are required. Omitted emotion fields default to isEmotion
        /// "0", with emotionName, degree and style left empty.
        /// </summary>
        public AnchorModel(
            string id,
            string name,
            string icon,
            string issvip,
            string isEmotion = "0",
            string emotionName = "",
            string degree = "",
            string style = "") 
        {
            this.id = id;
            this.name = name;
            this.icon = icon;
            this.issvip = issvip;
            this.isEmotion = isEmotion;
            this.emotionName = emotionName;
            this.degree = degree;
            this.style = style;
        }
    }
}
