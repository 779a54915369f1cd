/*
 * Pairs a template title with its content text, both stored as passed to the constructor.
 */
namespace py.Models
{
    public class TemplateModel
    {
        public string title { get; set; }
        public string content { get; set; }
        public TemplateModel(string title, string content)
        {
            this.title = title;
            this.content = content;
        }
    }
}
