/*
 * Describes one dubbing voice with its catalog fields as strings, plus a list of sample clips and
 * two UI-state values (show and index). It derives from ViewModelBase, but only the collection
 * flag raises change notification. A bound view therefore refreshes when that flag toggles, while
 * the other fields behave as plain values.
 */
using Newtonsoft.Json.Linq;
using System.Windows.Controls;
using static System.Net.Mime.MediaTypeNames;
using System.Windows;
using System.Collections.ObjectModel;

namespace py.Models
{
    public class DubbingAnchorModel : Common.ViewModelBase
    {
        public string id { get; set; }
        public string name { get; set; }
        public string vaild { get; set; }
        public string url { get; set; }
        public string desc { get; set; }
        public string country { get; set; }
        public string price { get; set; }
        public string gender { get; set; }
        public string type { get; set; }
        public string lg { get; set; }
        public string character { get; set; }
        public string icon { get; set; }
        public string tag { get; set; }
        public string issvip { get; set; }
        public string issrt { get; set; }
        public string isEmotion { get; set; }
        public string degree { get; set; }
        public string style { get; set; }
        public bool show { get; set; }
        public string index { get; set; }
        public string collection { get; set; }
        /// <summary>
        /// The setter writes the backing field and then notifies; assigning the lowercase
        /// collection field directly skips the notification.
        /// </summary>
        public string Collection
        {
            get { return collection; }
            set
            {
                collection = value;
                onPropertyChanged("Collection");
            }
        }
        /// <summary>
        /// The sample list is kept by reference, so clips added to or removed from the caller's
        /// collection appear here as well.
        /// </summary>
        public ObservableCollection<DubbingAnchorSampleModel> sample { get; set; }
        /// <summary>
        /// Fifteen strings plus the sample list are required. The optional tail defaults to show
        /// false, index "0", collection "0", emotion flag "0" and empty degree and style.
        /// </summary>
        public DubbingAnchorModel(
            string id,
            string name,
            string vaild,
            string url,
            string desc,
            string country,
            string price,
            string gender,
            string type,
            string lg,
            string character,
            string icon,
            string tag,
            string issvip,
            string issrt,
            ObservableCollection<DubbingAnchorSampleModel> sample,
            bool show = false,
            string index = "0",
            string Collection = "0",
            string isEmotionAnchor = "0",
            string degree = "",
            string style = "")
        {
            this.id = id;
            this.name = name;
            this.vaild = vaild;
            this.url = url;
            this.desc = desc;
            this.country = country;
            this.price = price;
            this.gender = gender;
            this.type = type;
            this.lg = lg;
            this.character = character;
            this.icon = icon;
            this.tag = tag;
            this.issvip = issvip;
            this.issrt = issrt;
            this.sample = sample;
            this.show = show;
            this.index = index;
            // Going through the property raises a notification while the object is still being
            // built, before any view can have bound to it.
            this.Collection = Collection;
            collection = Collection;
            // The isEmotionAnchor argument is stored in the isEmotion field; the class has no
            // member named isEmotionAnchor.
            isEmotion = isEmotionAnchor;
            this.degree = degree;
            this.style = style;
        }
    }
}
