/*
 * Editor for choosing readings of polyphonic characters in the text stored in the static Text
 * field. SetText stores the text, and on load the list is built from it with
 * PinyinUtil.GetPinYinList. Picking a pinyin rewrites every occurrence of that character as a tag
 * and sends the result to the main window if it fits the length limit.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using py.Api;
using py.Common;
using py.Models;
using py.Utils;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace py.UserComponent
{
    /// <summary>
    /// PolyphonicWord_All.xaml 的交互逻辑
    /// </summary>
    public partial class PolyphonicWord_All : UserControl
    {

        /// <summary>
        /// Static, so the text survives across instances. Both SetText and Pinyin_Checked overwrite
        /// it.
        /// </summary>
        public static string Text = "";
        private ObservableCollection<PolyphonicWord> PolyphonicWordList = new ObservableCollection<PolyphonicWord>();
        // 获取主窗体引用
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;


        public PolyphonicWord_All()
        {
            InitializeComponent();
            Loaded += PolyphonicWord_All_Loaded;
            SizeChanged += PolyphonicWord_All_SizeChanged;
        }


        private void PolyphonicWord_All_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The root panel takes 80% of the control's height; for example, 500 gives 400.
            polyphonicWord_AllRoot.Height = this.ActualHeight * 0.8;
        }

        // 多音字初始化
        private void PolyphonicWord_All_Loaded(object sender, RoutedEventArgs e)
        {
            var polyphonicWordList = PinyinUtil.GetPinYinList(Text);  // 获取多音词列表
            this.polyphonicWordList.ItemsSource = polyphonicWordList;
        }

        public void SetText(string text)
        {
            Text = text;
        }


        // 退出多音字编辑器
        private void ClosePolyphonicCharacterPopup(object sender, RoutedEventArgs e)
        {
            _mainWindow.ClosePolyphonicCharacterView(null, null);
        }

        // 替换多音字
        private void Pinyin_Checked(object sender, RoutedEventArgs e)
        {
            var pinyin = (sender as FrameworkElement).DataContext as Pinyin;
            var polyphonicWord = pinyin.word;
            var title = pinyin.title;  // pinyin title
            // 去掉已有的拼音标注
            var regex = new Regex(@"\["+polyphonicWord+@"=[a-z]+[1-9]]");
            string text = regex.Replace(Text, polyphonicWord.ToString());   // 合成框文字
            // 组装
            string lastText = text.Replace(polyphonicWord.ToString(), "[" + polyphonicWord + "=" + title + "]");
            string isInSvip = Utils.UserInfo.GetSettingString("isinsvip");

            // The limit is 10000 characters when isinsvip is "1" and 5000 otherwise, and the count
            // includes the added tags. Over the limit, both Text and the main window's text stay
            // unchanged.
            if (isInSvip == "1" && lastText.Length > 10000)
            {
                MessageBox.Show("多音字音标添加失败，单次合成文字已超过最大值，请删减文字后重试！");
            }
            // 不是会员判断
            else if (isInSvip != "1" && lastText.Length > 5000)
            {
                MessageBox.Show("多音字音标添加失败，单次合成文字已超过最大值，请删减文字后重试！");
            }
            // 文字未超字数限制
            else {
                Text = lastText;  // 将多音字文字传过来
                _mainWindow.ReplaceAllPolyphonicWord(lastText);  // 设置现有文字
            }
        }


    }
}
