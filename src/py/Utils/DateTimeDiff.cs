/*
 * Returns the whole days between two times, truncated toward zero: 47 hours gives 1, and an end
 * before the start gives a negative count.
 */
using System;

namespace py.Utils
{
    public class DateTimeDiff
    {
        public static int DiffDays(DateTime startTime, DateTime endTime)
        {
            //获取两个日期之间的差值
            TimeSpan ts = new TimeSpan(endTime.Ticks - startTime.Ticks);

            //天数
            var days = ts.Days;
            return days;
        }
    }
}
