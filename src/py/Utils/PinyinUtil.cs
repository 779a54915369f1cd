/*
 * Finds polyphonic Chinese characters by looking up their Mandarin readings with Pinyin4net.
 * GetPinYinArray checks the first character of a selection and uses message boxes to tell the user
 * when it is not Chinese or has only one reading. GetPinYinList scans a whole text and returns one
 * entry per distinct polyphonic character, with how often it occurs.
 */
using Pinyin4net;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace py.Utils
{
    internal class PinyinUtil
    {
        public static ArrayList GetPinYinArray(string text)
        {
            string[] temp_array = null!;
            try
            {
                // Only the first character is looked up; an empty string throws here, the
                // exception is caught, and the method returns null after showing the message.
                temp_array = Pinyin4net.PinyinHelper.ToHanyuPinyinStringArray(text[0]);
            }
            catch
            {
                MessageBox.Show("请选择汉字");
                return null!;
            }


            ArrayList list = new ArrayList();
            // A null array means the character has no reading; the method then returns an empty
            // list, not null, as it also does for a single reading.
            if (temp_array == null)//不是汉字
            {
                MessageBox.Show("请选择汉字");
            }
            else
            {

                if (temp_array.Length <= 1)
                {
                    MessageBox.Show("当前文字不是多音字", "");
                }
                else
                {
                    foreach (var item in temp_array)
                    {
                        if (item != null)
                        {
                            string result = item.ToLower();
                            // Readings are lowercased and wrapped in an anonymous object with a
                            // Pinyin property, so callers reach them through data binding or
                            // reflection.
                            list.Add(new { Pinyin = result });
                        }
                    }
                }
            }

            return list;
        }

        public static ObservableCollection<Models.PolyphonicWord> GetPinYinList(string text)
        {
            ObservableCollection<Models.PolyphonicWord> resList = new ObservableCollection<Models.PolyphonicWord>();
            // Each character is handled on its own; an exception for one is swallowed and the scan
            // continues.
            foreach (char word in text)
            {
                try
                {
                    string[] temp_array = null!;
                    temp_array = Pinyin4net.PinyinHelper.ToHanyuPinyinStringArray(word);
                    if (temp_array == null)
                    {
                        continue;
                    }
                    else
                    {
                        // Characters with zero or one reading are skipped, so only polyphonic
                        // characters are returned.
                        if (temp_array.Length <= 1)
                        {
                            continue;
                        }

                        ArrayList list = new ArrayList();
                        foreach (var item in temp_array)
                        {
                            if (item != null)
                            {
                                string result = item.ToLower();
                                list.Add(new Models.Pinyin(word, result));
                            }
                        }
                        var res = new Models.PolyphonicWord(1, word, list);
                        //接下来判断resList中是否已经有元素
                        var haveWord = resList.FirstOrDefault(w => w.Word == res.Word);
                        if (haveWord != null)
                        {
                            haveWord.Count++;
                        }
                        else
                        {
                            resList.Add(res);
                        }

                    }


                }
                catch
                {

                }

            }

            return resList;
        }
    }
}
