/*
 * Bundles anchor id and name, speed, text, full audio url and an srt flag as public fields, not
 * properties. WPF data binding needs properties, so it cannot target these.
 */
namespace py.Models
{
    public class TransferData
    {
        public string anchorId;
        public string anchorName;
        public string speed;
        public string text;
        public string intactUrl;
        public string isSrt;

        public TransferData(
            string anchorId,
            string anchorName,
            string speed,
            string text,
            string intactUrl,
            string isSrt
            )
        {
            this.anchorId = anchorId;
            this.anchorName = anchorName;
            this.speed = speed;
            this.text = text;
            this.intactUrl = intactUrl;
            this.isSrt = isSrt;
        }
    }
}
