/*
 * Holds the state the dubbing screens share: the chosen anchor and its description, a user name,
 * thirteen template lists and a list of pause lengths. The constructor fills the pause list at
 * once and starts the template load without waiting for it. The load reads thirteen JSON settings
 * when the first one holds text. Otherwise it asks the service once, routes each item by its
 * typeid into the matching list on the UI thread, and saves all thirteen lists so later starts
 * skip the service. The three scalar properties raise PropertyChanged through ViewModelBase on
 * every set.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using sylelix.Api;
using sylelix.Models;
using sylelix.Utils;

namespace sylelix.Common
{
    public class CommonViewModel : ViewModelBase
    {
        /// <summary>
        /// Default anchor shown until another is chosen; the arguments are positional, so their
        /// order must follow the DubbingAnchorModel constructor exactly.
        /// </summary>
        private Models.DubbingAnchorModel anchor = new DubbingAnchorModel
           (
              "tx_101018",
              "智靖",
              "1",
              "https://cdn.app.example/audio/voicepersion/tx_101018_i.mp3",
              "大家好，我是你们的录音主播智靖。大家都说我的低音很好听，很有磁性。喜欢我声音的朋友，快来试一试吧。",
              null,
              null,
              "1",
              "1,10,12",
              "zh",
              "低音炮,有磁性",
              "https://cdn.app.example/app/anchor_icon1/man_153.png",
              null,
              "0",
              "1",
              null,
              false,
              "0",
              "0",
              "0",
              "",
              ""
           );

        /// <summary>
        /// Starts as the same text as the default anchor's second constructor argument, so the two
        /// agree until either property is set.
        /// </summary>
        private string anchorDescription = "智靖";

        private string userName = "张三";

        /// <summary>
        /// Each setter stores the value and then notifies with a literal name, which must match the
        /// property name because bindings look the property up by that string; there is no equality
        /// check, so assigning the same value still notifies.
        /// </summary>
        public Models.DubbingAnchorModel Anchor
        {
            get { return this.anchor; }
            set {
                this.anchor = value;
                this.onPropertyChanged("Anchor");
            }
        }

        public string AnchorDescription
        {
            get { return anchorDescription; }
            set {
                anchorDescription = value;
                this.onPropertyChanged("AnchorDescription");
            }
        }

        public string UserName
        {
            get { return this.userName; }
            set {
                this.userName = value;
                this.onPropertyChanged("UserName");
            }
        }

        /// <summary>
        /// Thirteen lists, one per service typeid: typeid "N" goes to templateDatasN, which is
        /// saved under the setting key "TemplateDatasN". They are plain auto-properties without
        /// change notification, and each starts as an empty collection.
        /// </summary>
        public ObservableCollection<Models.TemplateModel> templateDatas1 { set; get; } = new ObservableCollection<Models.TemplateModel>();
        public ObservableCollection<Models.TemplateModel> templateDatas2 { set; get; } = new ObservableCollection<Models.TemplateModel>();
        public ObservableCollection<Models.TemplateModel> templateDatas3 { set; get; } = new ObservableCollection<Models.TemplateModel>();
        public ObservableCollection<Models.TemplateModel> templateDatas4 { set; get; } = new ObservableCollection<Models.TemplateModel>();
        public ObservableCollection<Models.TemplateModel> templateDatas5 { set; get; } = new ObservableCollection<Models.TemplateModel>();
        public ObservableCollection<Models.TemplateModel> templateDatas6 { set; get; } = new ObservableCollection<Models.TemplateModel>();
        public ObservableCollection<Models.TemplateModel> templateDatas7 { set; get; } = new ObservableCollection<Models.TemplateModel>();
        public ObservableCollection<Models.TemplateModel> templateDatas8 { set; get; } = new ObservableCollection<Models.TemplateModel>();
        public ObservableCollection<Models.TemplateModel> templateDatas9 { set; get; } = new ObservableCollection<Models.TemplateModel>();
        public ObservableCollection<Models.TemplateModel> templateDatas10 { set; get; } = new ObservableCollection<Models.TemplateModel>();
        public ObservableCollection<Models.TemplateModel> templateDatas11 { set; get; } = new ObservableCollection<Models.TemplateModel>();
        public ObservableCollection<Models.TemplateModel> templateDatas12 { set; get; } = new ObservableCollection<Models.TemplateModel>();
        public ObservableCollection<Models.TemplateModel> templateDatas13 { set; get; } = new ObservableCollection<Models.TemplateModel>();

        /// <summary>
        /// Pause choices as display labels, filled once by the constructor.
        /// </summary>
        public ObservableCollection<string> insertPauseDatas { set; get; } = new ObservableCollection<string>();

        /// <summary>
        /// In the cached case initSampleTemplateDatas has no await, so the lists are in place when
        /// the constructor returns; in the service case the constructor returns before the response
        /// arrives, and the lists fill later through their collection-change events.
        /// </summary>
        public CommonViewModel()
        {
            this.initSampleTemplateDatas();
            this.initInsertPauseDatas();
        }

        /// <summary>
        /// 获取示例模版数据
        /// </summary>
        private async void initSampleTemplateDatas()
        {
            // Only the first key decides: any non-empty value there is taken to mean all thirteen
            // keys were written together by the save step below. A null or empty value sends
            // control to the service request.
            string templateDatasStr = UserInfo.GetSettingString("TemplateDatas1");
            if (templateDatasStr != null && !templateDatasStr.Equals(""))
            {
                // Each key is read again rather than reusing that string; its value must be a JSON array,
                // which DeserializeObject returns as a JArray that ToObject turns into a new
                // collection of TemplateModel.
                JArray jarray1 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas1"));
                // This assigns a new collection in place of the one created by the initializer,
                // rather than adding to it.
                this.templateDatas1 = jarray1.ToObject<ObservableCollection<TemplateModel>>();
                JArray jarray2 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas2"));
                this.templateDatas2 = jarray2.ToObject<ObservableCollection<TemplateModel>>();
                JArray jarray3 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas3"));
                this.templateDatas3 = jarray3.ToObject<ObservableCollection<TemplateModel>>();
                JArray jarray4 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas4"));
                this.templateDatas4 = jarray4.ToObject<ObservableCollection<TemplateModel>>();
                JArray jarray5 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas5"));
                this.templateDatas5 = jarray5.ToObject<ObservableCollection<TemplateModel>>();
                JArray jarray6 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas6"));
                this.templateDatas6 = jarray6.ToObject<ObservableCollection<TemplateModel>>();
                JArray jarray7 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas7"));
                this.templateDatas7 = jarray7.ToObject<ObservableCollection<TemplateModel>>();
                JArray jarray8 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas8"));
                this.templateDatas8 = jarray8.ToObject<ObservableCollection<TemplateModel>>();
                JArray jarray9 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas9"));
                this.templateDatas9 = jarray9.ToObject<ObservableCollection<TemplateModel>>();
                JArray jarray10 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas10"));
                this.templateDatas10 = jarray10.ToObject<ObservableCollection<TemplateModel>>();
                JArray jarray11 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas11"));
                this.templateDatas11 = jarray11.ToObject<ObservableCollection<TemplateModel>>();
                JArray jarray12 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas12"));
                this.templateDatas12 = jarray12.ToObject<ObservableCollection<TemplateModel>>();
                JArray jarray13 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas13"));
                this.templateDatas13 = jarray13.ToObject<ObservableCollection<TemplateModel>>();
            }
            else
            {
                // The response must be a JObject with an "items" array whose entries each carry
                // "typeid", "title" and "text".
                JObject data = await RequestApi.getTemplateDatas();
                // Task.Run moves to a pool thread that at once hands the whole block to the UI
                // thread with a blocking Invoke. Every Add to the bound collections and every
                // settings write therefore happens on the UI thread, and the await ends only after
                // the block finishes.
                await Task.Run(
                   () =>
                   {
                       App.Current.Dispatcher.Invoke(() =>
                       {
                           // Each item goes to the list named by its typeid, compared as an exact
                           // string; for example {"typeid":"3","title":"A","text":"B"} adds
                           // TemplateModel("A","B") to templateDatas3. Since the values differ, at
                           // most one branch matches, and a typeid outside "1" to "13", such as
                           // "03" or "14", is dropped.
                           foreach (JObject item in (JArray)data["items"])
                           {
                               string typeid = item["typeid"].ToString();
                               if (typeid.Equals("1"))
                               {
                                   this.templateDatas1.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                               }
                               if (typeid.Equals("2"))
                               {
                                   this.templateDatas2.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                               }
                               if (typeid.Equals("3"))
                               {
                                   this.templateDatas3.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                               }
                               if (typeid.Equals("4"))
                               {
                                   this.templateDatas4.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                               }
                               if (typeid.Equals("5"))
                               {
                                   this.templateDatas5.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                               }
                               if (typeid.Equals("6"))
                               {
                                   this.templateDatas6.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                               }
                               if (typeid.Equals("7"))
                               {
                                   this.templateDatas7.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                               }
                               if (typeid.Equals("8"))
                               {
                                   this.templateDatas8.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                               }
                               if (typeid.Equals("9"))
                               {
                                   this.templateDatas9.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                               }
                               if (typeid.Equals("10"))
                               {
                                   this.templateDatas10.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                               }
                               if (typeid.Equals("11"))
                               {
                                   this.templateDatas11.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                               }
                               if (typeid.Equals("12"))
                               {
                                   this.templateDatas12.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                               }
                               if (typeid.Equals("13"))
                               {
                                   this.templateDatas13.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                               }
                           }
                           // All thirteen lists are saved even when empty. An empty list
                           // serializes to "[]", which is not empty text, so after one successful
                           // fetch every later start takes the cached branch and this method never
                           // asks the service again.
                           UserInfo.UpdateSettingString("TemplateDatas1", JsonConvert.SerializeObject(templateDatas1));
                           UserInfo.UpdateSettingString("TemplateDatas2", JsonConvert.SerializeObject(templateDatas2));
                           UserInfo.UpdateSettingString("TemplateDatas3", JsonConvert.SerializeObject(templateDatas3));
                           UserInfo.UpdateSettingString("TemplateDatas4", JsonConvert.SerializeObject(templateDatas4));
                           UserInfo.UpdateSettingString("TemplateDatas5", JsonConvert.SerializeObject(templateDatas5));
                           UserInfo.UpdateSettingString("TemplateDatas6", JsonConvert.SerializeObject(templateDatas6));
                           UserInfo.UpdateSettingString("TemplateDatas7", JsonConvert.SerializeObject(templateDatas7));
                           UserInfo.UpdateSettingString("TemplateDatas8", JsonConvert.SerializeObject(templateDatas8));
                           UserInfo.UpdateSettingString("TemplateDatas9", JsonConvert.SerializeObject(templateDatas9));
                           UserInfo.UpdateSettingString("TemplateDatas10", JsonConvert.SerializeObject(templateDatas10));
                           UserInfo.UpdateSettingString("TemplateDatas11", JsonConvert.SerializeObject(templateDatas11));
                           UserInfo.UpdateSettingString("TemplateDatas12", JsonConvert.SerializeObject(templateDatas12));
                           UserInfo.UpdateSettingString("TemplateDatas13", JsonConvert.SerializeObject(templateDatas13));
                       });
                   });
            }
        }

        /// <summary>
        /// Fixed labels from 0.1 to 10 seconds in ascending order, and the list order is the order
        /// they are offered in. Each label carries the 秒 suffix, so it is text for display, not a
        /// number.
        /// </summary>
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
