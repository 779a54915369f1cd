/*
 * Extracts the paragraph text of a .docx file with NPOI into an HTML-ready string.
 */
using NPOI.XWPF.UserModel;
using System;
using System.IO;

namespace py.Utils
{
    public class ReadDocxUtil
    {
        /// <summary>
        ///  讀取WORD檔(DOCX)
        /// </summary>
        /// <param name="filePath">檔案路徑，例：@"C:\aaa.docx"</param>
        /// <returns></returns>
        public static string ReadFileContentDoc(string filePath)
        {
            string filepath = filePath;

            string returnFileContent = "";

            // A missing file returns "" without throwing.
            if (File.Exists(filepath))
            {
                FileStream fs = new FileStream(filepath, FileMode.Open);
                try
                {
                    XWPFDocument doc = new XWPFDocument(fs);

                    foreach (var paragraph in doc.Paragraphs)
                    {
                        // Each paragraph is followed by a line break and two &nbsp entities, so
                        // paragraphs "A" and "B" give "A<br>&nbsp&nbspB<br>&nbsp&nbsp".
                        returnFileContent = returnFileContent + paragraph.ParagraphText+"<br>&nbsp&nbsp";
                    }
                    fs.Close();
                }
                catch (Exception)
                {
                    // If NPOI fails, the method returns whatever text was gathered before the
                    // failure, usually "".
                    fs.Close();
                }

            }

            return returnFileContent;
        }

    }
}
