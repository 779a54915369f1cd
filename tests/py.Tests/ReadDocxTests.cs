/*
 * Writes a two-paragraph .docx with NPOI to a random temp path, then checks that
 * ReadDocxUtil.ReadFileContentDoc returns the paragraph texts in order. Each paragraph must be
 * followed by a <br> and two &nbsp markers.
 */
using System.IO;
using NPOI.XWPF.UserModel;
using py.Utils;
using Xunit;

namespace py.Tests
{
    /// <summary>Job 7: a .docx script's paragraphs are imported as text.</summary>
    public class ReadDocxTests
    {
        [Fact]
        public void ReadFileContentDocReturnsTheParagraphsText()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".docx");
            var doc = new XWPFDocument();
            doc.CreateParagraph().CreateRun().SetText("第一段");
            doc.CreateParagraph().CreateRun().SetText("第二段");
            // The using block closes the stream before the reader opens the file, so the whole
            // document is on disk.
            using (var fs = File.Create(path))
            {
                doc.Write(fs);
            }
            Assert.Equal("第一段<br>&nbsp&nbsp第二段<br>&nbsp&nbsp", ReadDocxUtil.ReadFileContentDoc(path));
            File.Delete(path);
        }
    }
}
