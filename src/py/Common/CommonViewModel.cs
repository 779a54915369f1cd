/*
 * View model holding thirteen template lists, the pause-length labels, and bindable anchor,
 * anchor-description and user-name properties. At construction the templates come from settings
 * when "TemplateDatas1" is non-empty. Otherwise they are fetched from the server, sorted by typeid
 * into the lists on the UI thread, and saved back to settings, so later starts take the cached
 * path. The scalar properties notify bindings through ViewModelBase. The list properties raise no
 * notice when reassigned and rely on their own collection events.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using py.Api;
using py.Models;
using py.Utils;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace py.Common
{
    public class CommonViewModel : ViewModelBase
    {
        /// <summary>
        /// List N holds server items with typeid "N" and is cached under the settings key
        /// "TemplateDatasN", for N from 1 to 13.
        /// </summary>
        public ObservableCollection<TemplateModel> templateDatas1 { get; set; } = new ObservableCollection<TemplateModel>();
        public ObservableCollection<TemplateModel> templateDatas2 { get; set; } = new ObservableCollection<TemplateModel>();
        public ObservableCollection<TemplateModel> templateDatas3 { get; set; } = new ObservableCollection<TemplateModel>();
        public ObservableCollection<TemplateModel> templateDatas4 { get; set; } = new ObservableCollection<TemplateModel>();
        public ObservableCollection<TemplateModel> templateDatas5 { get; set; } = new ObservableCollection<TemplateModel>();
        public ObservableCollection<TemplateModel> templateDatas6 { get; set; } = new ObservableCollection<TemplateModel>();
        public ObservableCollection<TemplateModel> templateDatas7 { get; set; } = new ObservableCollection<TemplateModel>();
        public ObservableCollection<TemplateModel> templateDatas8 { get; set; } = new ObservableCollection<TemplateModel>();
        public ObservableCollection<TemplateModel> templateDatas9 { get; set; } = new ObservableCollection<TemplateModel>();
        public ObservableCollection<TemplateModel> templateDatas10 { get; set; } = new ObservableCollection<TemplateModel>();
        public ObservableCollection<TemplateModel> templateDatas11 { get; set; } = new ObservableCollection<TemplateModel>();
        public ObservableCollection<TemplateModel> templateDatas12 { get; set; } = new ObservableCollection<TemplateModel>();
        public ObservableCollection<TemplateModel> templateDatas13 { get; set; } = new ObservableCollection<TemplateModel>();
        public ObservableCollection<string> insertPauseDatas { get; set; } = new ObservableCollection<string>();
        /// <summary>
        /// Initial value of Anchor, fixed at construction.
        /// </summary>
        private DubbingAnchorModel anchor = new DubbingAnchorModel("tx_101018", "智靖", "1", "https://cdn.example/audio/voicepersion/tx_101018_i.mp3", "大家好，我是你们的录音主播智靖。大家都说我的低音很好听，很有磁性。喜欢我声音的朋友，快来试一试吧。", null, null, "1", "1,10,12", "zh", "低音炮,有磁性", "https://cdn.example/app/anchor_icon1/man_153.png", null, "0", "1", null, false, "0", "0", "0", "", "");
        public DubbingAnchorModel Anchor
        {
            get { return anchor; }
            set
            {
                anchor = value;
                // CallerMemberName fills in "Anchor", so bindings on that property refresh.
                this.onPropertyChanged();
            }
        }
        private string anchorDescription = "智靖";
        public string AnchorDescription
        {
            get { return anchorDescription; }
            set
            {
                anchorDescription = value;
                this.onPropertyChanged();
            }
        }

        private string userName = "张三";
        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                this.onPropertyChanged();
            }
        }

        /// <summary>
        /// Templates load first, then the pause labels. Only the network path of the template load
        /// finishes after the constructor returns.
        /// </summary>
        public CommonViewModel()
        {
            initSampleTemplateDatas();
            initInsertPauseDatas();
        }

        /// <summary>
        /// 初始化实例模板数据
        /// </summary>
        private async void initSampleTemplateDatas()
        {
            // Only key 1 decides the path; keys 2 to 13 are read without their own check.
            string templateDatasStr = UserInfo.GetSettingString("TemplateDatas1");
            // Both null and "" fall through to the server request.
            if (templateDatasStr != null && templateDatasStr != "")
            {
                // This replaces the collection object instead of filling it, and raises no change
                // notice. That holds because this branch has no await, so it finishes inside the
                // constructor before any caller holds the view model. The saved text is a JSON
                // array, which the JArray cast expects.
                JArray templateDatasTemp1 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas1"));
                templateDatas1 = templateDatasTemp1.ToObject<ObservableCollection<TemplateModel>>();

                JArray templateDatasTemp2 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas2"));
                templateDatas2 = templateDatasTemp2.ToObject<ObservableCollection<TemplateModel>>();

                JArray templateDatasTemp3 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas3"));
                templateDatas3 = templateDatasTemp3.ToObject<ObservableCollection<TemplateModel>>();

                JArray templateDatasTemp4 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas4"));
                templateDatas4 = templateDatasTemp4.ToObject<ObservableCollection<TemplateModel>>();

                JArray templateDatasTemp5 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas5"));
                templateDatas5 = templateDatasTemp5.ToObject<ObservableCollection<TemplateModel>>();

                JArray templateDatasTemp6 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas6"));
                templateDatas6 = templateDatasTemp6.ToObject<ObservableCollection<TemplateModel>>();

                JArray templateDatasTemp7 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas7"));
                templateDatas7 = templateDatasTemp7.ToObject<ObservableCollection<TemplateModel>>();

                JArray templateDatasTemp8 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas8"));
                templateDatas8 = templateDatasTemp8.ToObject<ObservableCollection<TemplateModel>>();

                JArray templateDatasTemp9 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas9"));
                templateDatas9 = templateDatasTemp9.ToObject<ObservableCollection<TemplateModel>>();

                JArray templateDatasTemp10 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas10"));
                templateDatas10 = templateDatasTemp10.ToObject<ObservableCollection<TemplateModel>>();

                JArray templateDatasTemp11 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas11"));
                templateDatas11 = templateDatasTemp11.ToObject<ObservableCollection<TemplateModel>>();

                JArray templateDatasTemp12 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas12"));
                templateDatas12 = templateDatasTemp12.ToObject<ObservableCollection<TemplateModel>>();

                JArray templateDatasTemp13 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("TemplateDatas13"));
                templateDatas13 = templateDatasTemp13.ToObject<ObservableCollection<TemplateModel>>();
            }
            else
            {
                // Errors from the request, from a missing field, or from inside the dispatcher
                // callback all land in the catch below. The Invoke rethrows into the Task, and the
                // await rethrows that.
                try
                {
                    // The constructor returns at this await, so the lists are empty until the
                    // server answers and then fill through ObservableCollection notifications.
                    JObject templateDatas = await RequestApi.getTemplateDatas();
                    // Work hops to a pool thread and then synchronously back to the UI dispatcher.
                    // Every Add and settings write therefore runs on the UI thread that owns the
                    // bound collections.
                    await Task.Run(() =>
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            // Each item needs typeid, title and text. Typeids outside "1" to "13"
                            // are skipped. Matching compares whole strings, so "10" lands only in
                            // list 10, not in list 1.
                            foreach (JObject item in (JArray)templateDatas["items"])
                            {
                                string s = item["typeid"].ToString();
                                if (s == "1")
                                {
                                    templateDatas1.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                                }
                                if (s == "2")
                                {
                                    templateDatas2.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                                }
                                if (s == "3")
                                {
                                    templateDatas3.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                                }
                                if (s == "4")
                                {
                                    templateDatas4.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                                }
                                if (s == "5")
                                {
                                    templateDatas5.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                                }
                                if (s == "6")
                                {
                                    templateDatas6.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                                }
                                if (s == "7")
                                {
                                    templateDatas7.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                                }
                                if (s == "8")
                                {
                                    templateDatas8.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                                }
                                if (s == "9")
                                {
                                    templateDatas9.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                                }
                                if (s == "10")
                                {
                                    templateDatas10.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                                }
                                if (s == "11")
                                {
                                    templateDatas11.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                                }
                                if (s == "12")
                                {
                                    templateDatas12.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                                }
                                if (s == "13")
                                {
                                    templateDatas13.Add(new TemplateModel(item["title"].ToString(), item["text"].ToString()));
                                }
                            }
                            // All thirteen lists are saved, even empty ones. An empty list saves
                            // as "[]", which is non-empty, so the next start takes the cached path
                            // even if type 1 had no items. If an exception occurs in the loop
                            // above, nothing is saved and the next start asks the server again.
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
                        }));
                    });
                }
                catch (Exception)
                {
                    // On failure the lists keep whatever was added before the error.
                    HandyControl.Controls.Growl.Info("服务器请求失败", "");
                }
            }
        }

        /// <summary>
        /// 初始化插入停顿数据
        /// </summary>
        private async void initInsertPauseDatas()
        {
            // Fixed labels in ascending order, stored as display text with the 秒 suffix rather
            // than as numbers. There is no await, so the list is complete when the constructor
            // returns.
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
