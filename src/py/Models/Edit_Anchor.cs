/*
 * Pairs an anchor id with its name; both strings are set by the constructor and stay writable
 * afterwards.
 */
namespace py.Models
{
    public class Edit_Anchor
    {
        public string anchorId { get; set; }
        public string anchorName { get; set; }
        public Edit_Anchor(
            string anchorId,
            string anchorName
            )
        {
            this.anchorId = anchorId;
            this.anchorName = anchorName;
        }
    }
}
