/*
 * Stores a character with a count and an untyped ArrayList. The list is kept by reference, and
 * nothing here ties the count to the list's length.
 */
namespace py.Models
{
    class PolyphonicWord
    {
        public int Count { get; set; }
        public char Word { get; set; }
        public System.Collections.ArrayList PolyphonicArray { get; set; }
        public PolyphonicWord(int count, char word, System.Collections.ArrayList polyphonicArray)
        {
            this.Count = count;
            this.Word = word;
            this.PolyphonicArray = polyphonicArray;
        }
    }
}
