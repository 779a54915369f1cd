/*
 * Shows the polyphonic characters of the shared text as pinyin choices and, when one is checked,
 * rewrites that character's marks in the text and hands the result to the main window. Text is
 * static, so SetText must run before the control loads for the list to match it.
 */
using py.Models;
using py.Utils;
using System.Collections.ObjectModel;
using System.Linq;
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
		ObservableCollection<PolyphonicWord> PolyphonicWordList = new ObservableCollection<PolyphonicWord>();
		private MainWindow _mainWindow =
			Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
		public static string Text = "";
		public PolyphonicWord_All()
		{
			InitializeComponent();
			this.Loaded += PolyphonicWord_All_Loaded;
			SizeChanged += PolyphonicWord_All_SizeChanged;
		}

		private void PolyphonicWord_All_SizeChanged(object sender, SizeChangedEventArgs e)
		{

			var h = ActualHeight;

			// Keeps the root at 80% of the control's height, e.g. 500 becomes 400.
			polyphonicWord_AllRoot.Height = h * 80 / 100;
		}

		private void PolyphonicWord_All_Loaded(object sender, RoutedEventArgs e)
		{
			ObservableCollection<PolyphonicWord> polyphonicWordList = PinyinUtil.GetPinYinList(Text);
			this.polyphonicWordList.ItemsSource = polyphonicWordList;
		}

		public void SetText(string text)
		{
			Text = text;
		}

		private void ClosePolyphonicCharacterPopup(object sender, RoutedEventArgs e)
		{
			_mainWindow.ClosePolyphonicCharacterView(null, null);
		}
		private void Pinyin_Checked(object sender, RoutedEventArgs e)
		{
			Pinyin pinyin = (sender as FrameworkElement).DataContext as Pinyin;
			char word = pinyin.word;
			string title = pinyin.title;

			// Matches an existing mark for this character: the character, '=', lowercase letters
			// and one digit 1 to 9, all inside square brackets.
			var regex = new Regex(@"\[" + word + @"=[a-z]+[1-9]]");

			// Strips old marks back to the bare character, then wraps every occurrence with the
			// chosen reading, so a character appearing twice gets two bracketed marks.
			string r = regex.Replace(Text, word + "").Replace(word + "", "[" + word + "=" + title + "]");
			string isinsvip = UserInfo.GetSettingString("isinsvip");

			// The cap is 10000 characters when isinsvip is "1" and 5000 otherwise; over it, Text
			// and the main window stay unchanged.
			if (isinsvip == "1" && r.Length > 10000)
			{
				MessageBox.Show("多音字音标添加失败，单次合成文字已超过最大值，请删减文字后重试！");
				return;
			}
			if (isinsvip != "1" && r.Length > 5000)
			{
				MessageBox.Show("多音字音标添加失败，单次合成文字已超过最大值，请删减文字后重试！");
				return;
			}

			Text = r;

			_mainWindow.ReplaceAllPolyphonicWord(r);
		}
	}
}
