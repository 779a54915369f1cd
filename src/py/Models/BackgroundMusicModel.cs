/*
 * Carries one background music track as an id, display name and url, each stored exactly as given
 * to the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace py.Models
{
    public class BackgroundMusicModel
    {
        public string id { get; set; }
        public string name { get; set; }
        public string url { get; set; }
        public BackgroundMusicModel(
            string id,
            string name,
            string url
            )
        {
            this.id = id;
            this.name = name;
            this.url = url;
        }
    }
}
