/*
 * Gives a dialogue view nine pause labels, from 0.1秒 to 10秒, filled in the constructor. It has no
 * change notification and no template data, unlike CommonViewModel.
 */
using py.Models;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace py.Common
{
    class DialogueDubbingViewModel
    {
        public ObservableCollection<string> insertPauseDatas { get; set; } = new ObservableCollection<string>();
        public DialogueDubbingViewModel()
        {
            initInsertPauseDatas();
        }

        /// <summary>
        /// There is no await, so all nine labels are present when the constructor returns.
        /// </summary>
        private async void initInsertPauseDatas()
        {
            insertPauseDatas.Add("0.1秒");
            insertPauseDatas.Add("0.2秒");
            insertPauseDatas.Add("0.3秒");
            insertPauseDatas.Add("0.5秒");
            insertPauseDatas.Add("1秒");
            insertPauseDatas.Add("2秒");
            insertPauseDatas.Add("3秒");
            insertPauseDatas.Add("5秒");
            insertPauseDatas.Add("10秒");
        }
    }
}
