/*
 * Pairs a single character with a string title, both set by the constructor.
 */
using System.Windows.Controls;

namespace py.Models
{
    public class Pinyin
    {
        public char word { get; set; }
        public string title { get; set; }
        public Pinyin(char word, string title)
        {
            this.word = word;
            this.title = title;
        }
    }
}
