/*
 * Groups dubbing anchors under one category with an id, type and tag. It raises change
 * notifications through ViewModelBase for the name and the emotion flag, so bound views refresh
 * when either changes.
 */
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;

namespace py.Models
{
    public class AnchorTpyeModel: py.Common.ViewModelBase
    {
        public string id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Wraps the name field and notifies on set; writing the lowercase field directly changes
        /// the value without notifying bound views.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                onPropertyChanged("Name");
            }
        }
        public string type { get; set; }
        public string tag { get; set; }
        public ObservableCollection<DubbingAnchorModel> anchorDatas { get; set; }
        public string isEmotionAnchor { get; set; }
        /// <summary>
        /// Follows the same pattern for the emotion flag: only writes through this property notify
        /// bound views.
        /// </summary>
        public string IsEmotionAnchor
        {
            get { return isEmotionAnchor; }
            set
            {
                isEmotionAnchor = value;
                onPropertyChanged("IsEmotionAnchor");
            }
        }
        /// <summary>
        /// The anchor collection is stored by reference, not copied, so later edits to the caller's
        /// collection show here. IsEmotionAnchor defaults to "0" when omitted.
        /// </summary>
        public AnchorTpyeModel(
            string id,
            string Name,
            string type,
            string tag,
            ObservableCollection<DubbingAnchorModel> anchorDatas,
            string IsEmotionAnchor = "0"
            )
        {
            this.id = id;
            this.Name = Name;
            this.name = Name;
            this.type = type;
            this.tag = tag;
            this.anchorDatas = anchorDatas;
            this.IsEmotionAnchor = IsEmotionAnchor;
            this.isEmotionAnchor = IsEmotionAnchor;
        }
    }
}
