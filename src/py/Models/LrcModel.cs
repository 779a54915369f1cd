/*
 * Links one lyric line's text and millisecond time to the TextBlock that displays it.
 */
using System.Windows.Controls;

namespace py.Models
{
    public class LrcModel
    {
        //用于存储每一句歌词控件的
        public TextBlock c_LrcTb { get; set; }
        //每句歌词的歌词内容
        public string LrcText { get; set; }
        //每句歌词对应的毫秒数
        public double Time { get; set; }
    }
}
