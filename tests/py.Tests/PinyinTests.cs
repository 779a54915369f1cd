/*
 * Checks that PinyinUtil.GetPinYinList, given Chinese mixed with Latin letters and punctuation,
 * returns one entry per polyphonic character in order of first appearance. Each entry carries how
 * often the character occurs and its readings as Models.Pinyin items.
 */
using System.Linq;
using py.Utils;
using Xunit;

namespace py.Tests
{
    /// <summary>Job 3: the polyphonic characters of a script, with their counts and readings.</summary>
    public class PinyinTests
    {
        [Fact]
        public void GetPinYinListListsEachPolyphonicCharacterOnceWithCountAndReadings()
        {
            var list = PinyinUtil.GetPinYinList("行人ABC，重新, 行!长");
            // 行 occurs twice but is listed once. 人, 新, the letters and the punctuation give no
            // entry, so exactly these three entries remain.
            Assert.Equal(new[] { '行', '重', '长' }, list.Select(w => w.Word));
            // The counts follow the same order: 2 for the two 行, and 1 each for 重 and 长.
            Assert.Equal(new[] { 2, 1, 1 }, list.Select(w => w.Count));
            // PolyphonicArray is read through Cast<Models.Pinyin>, so any element of another type
            // makes this line throw.
            var readings = list[0].PolyphonicArray.Cast<Models.Pinyin>().Select(p => p.title).ToList();
            Assert.Contains("xing2", readings);
            Assert.Contains("hang2", readings);
            Assert.Contains("chong2", list[1].PolyphonicArray.Cast<Models.Pinyin>().Select(p => p.title));
            var chang = list[2].PolyphonicArray.Cast<Models.Pinyin>().Select(p => p.title).ToList();
            Assert.Contains("chang2", chang);
            Assert.Contains("zhang3", chang);
        }
    }
}
