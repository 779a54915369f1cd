/*
 * Tracks progress through text split into frames: how far synthesis and playback have reached out
 * of the total. It also holds the per-frame text and url arrays and optional task,
 * background-music and full-audio values.
 */
namespace py.Models
{
    public class SplitDataModel
    {
        public int currentSynthFrame { get; set; }
        public int currentPlayFrame { get; set; }
        public int totalFrames { get; set; }
        public string[] textArray { get; set; }
        public string[] urlArray { get; set; }
        public string taskId { get; set; }
        public string bgmUrl { get; set; }
        public string intactUrl { get; set; }
        /// <summary>
        /// Both arrays are stored by reference. The optional task id, background music url and full
        /// audio url default to empty strings.
        /// </summary>
        public SplitDataModel(
            int currentSynthFrame,
            int currentPlayFrame,
            int totalFrames,
            string[] textArray,
            string[] urlArray,
            string taskId = "",
            string bgmUrl = "",
            string intactUrl = ""
            )
        {
            this.currentSynthFrame = currentSynthFrame;
            this.currentPlayFrame = currentPlayFrame;
            this.totalFrames = totalFrames;
            this.textArray = textArray;
            this.urlArray = urlArray;
            this.taskId = taskId;
            this.bgmUrl = bgmUrl;
            this.intactUrl = intactUrl;
        }
    }
}
