/*
 * Appends a timestamped entry to error.log in the application base directory.
 */
using System;
using System.IO;
using System.Text;

namespace py.Utils
{
    public class Log
    {
        /// <summary>
        /// 写入错误日志
        /// </summary>
        /// <param name="logMessage"></param>
        public static void log(string logMessage)
        {
            // true opens the file for appending; each call opens it, writes the time line and then
            // the message line, and closes it again.
            StreamWriter sw = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + "error.log", true, Encoding.UTF8);
            sw.WriteLine(DateTime.Now);
            sw.WriteLine(logMessage);
            sw.Close();
        }
    }
}
