/*
 * Supplies the dialogue screen with the same fixed pause labels that CommonViewModel offers, from
 * 0.1 to 10 seconds in ascending order.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using sylelix.Api;
using sylelix.Models;
using sylelix.Utils;
using System.Collections.ObjectModel;

namespace sylelix.Common
{
    class DialogueDubbingViewModel
    {
        public ObservableCollection<string> insertPauseDatas { set; get; } = new ObservableCollection<string>();

        public DialogueDubbingViewModel()
        {
            // Filled once here; nothing in this class changes the list afterwards.
            this.initInsertPauseDatas();
        }

        private async void initInsertPauseDatas()
        {
            this.insertPauseDatas.Add("0.1秒");
            this.insertPauseDatas.Add("0.2秒");
            this.insertPauseDatas.Add("0.3秒");
            this.insertPauseDatas.Add("0.5秒");
            this.insertPauseDatas.Add("1秒");
            this.insertPauseDatas.Add("2秒");
            this.insertPauseDatas.Add("3秒");
            this.insertPauseDatas.Add("5秒");
            this.insertPauseDatas.Add("10秒");
        }
    }
}
