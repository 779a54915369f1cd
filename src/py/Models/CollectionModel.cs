/*
 * Records one collected item as a type, id and name, each string stored exactly as passed to the
 * constructor.
 */
namespace py.Models
{
    public class CollectionModel
    {
        public string type { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public CollectionModel(
            string type,
            string id,
            string name
            )
        {
            this.type = type;
            this.id = id;
            this.name = name;
        }
    }
}
