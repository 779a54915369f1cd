/*
 * Pairs an anchor with text, url, speed and way values; every member is a settable property and
 * there is no constructor.
 */
namespace py.Models
{
    public class DialogueAnchor
    {
        public string way { get; set; }
        public string text { get; set; }
        public string url { get; set; }
        public string speed { get; set; }
        public AnchorModel anchorModel { get; set; }
    }
}
