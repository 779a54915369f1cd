/*
 * Builds the anchor catalog shown in the UI and lets the user switch between the full list, a name
 * search and a favorites list. On construction, initAnchorDatas picks anchor and anchor-type JSON
 * from bundled data, a server fetch or a cached setting, chosen by a version number from the
 * gray-control request. It then groups anchors by type into AnchorTpyesDatas, replacing the
 * placeholder groups. The commands toggle string visibility and checked properties. Favorites live
 * as a JSON array in the "collection" setting, matched by anchor name, which Collection appends to
 * and CancelCollection removes from.
 */
using Microsoft.Expression.Drawing.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using py.Api;
using py.Models;
using py.Utils;
using System;
using System.Linq;
using System.Windows;

namespace py.Common
{
    public class AnchorViewModel : ViewModelBase
    {
        /// <summary>
        /// Each of these properties holds "Visible" or "Collapsed" as a string, and its setter
        /// raises onPropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        private string showSearchAnchorDatasResult = "Collapsed";
        public string ShowSearchAnchorDatasResult
        {
            get { return showSearchAnchorDatasResult; }
            set { showSearchAnchorDatasResult = value; this.onPropertyChanged("ShowSearchAnchorDatasResult"); }
        }

        private string showCollectionAnchorDatasResult = "Collapsed";
        public string ShowCollectionAnchorDatasResult
        {
            get { return showCollectionAnchorDatasResult; }
            set { showCollectionAnchorDatasResult = value; this.onPropertyChanged("ShowCollectionAnchorDatasResult"); }
        }


        private string showAnchorDatasResult = "Visible";
        public string ShowAnchorDatasResult
        {
            get { return showAnchorDatasResult; }
            set { showAnchorDatasResult = value; this.onPropertyChanged("ShowAnchorDatasResult"); }
        }

        /// <summary>
        /// These two flags hold "True" or "False" as strings. The methods below always set them as
        /// an opposite pair.
        /// </summary>
        private string isAnchorListChecked = "True";
        public string IsAnchorListChecked
        {
            get { return isAnchorListChecked; }
            set { isAnchorListChecked = value; this.onPropertyChanged("IsAnchorListChecked"); }
        }

        private string isCollectionAnchorListChecked = "False";
        public string IsCollectionAnchorListChecked
        {
            get { return isCollectionAnchorListChecked; }
            set { isCollectionAnchorListChecked = value; this.onPropertyChanged("IsCollectionAnchorListChecked"); }
        }

        /// <summary>
        /// Thirteen identical placeholder groups, each with one sample anchor and a loading
        /// caption. They are shown until initAnchorDatas clears the collection and fills it with
        /// real groups.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<AnchorTpyeModel> AnchorTpyesDatas { get; set; } =
            new System.Collections.ObjectModel.ObservableCollection<AnchorTpyeModel>() {
                new AnchorTpyeModel("1","数据加载中...","1","1",new System.Collections.ObjectModel.ObservableCollection<DubbingAnchorModel>(){
                    new DubbingAnchorModel("tx_101018", "智靖", "1", "https://txcdn.voice-app.example/audio/voicepersion/tx_101018_i.mp3", @"大家好，我是你们的录音主播智靖。大家都说我的低音很好听，很有磁性。喜欢我声音的朋友，快来试一试吧。",null, null, "1", "1,10,12", "zh", "数据加载中..." , "https://txcdn.voice-app.example/app/anchor_icon1/man_153.png", null, "0", "1", null,false,"0","0","0","","")},"0"),
                new AnchorTpyeModel("1","数据加载中...","1","1",new System.Collections.ObjectModel.ObservableCollection<DubbingAnchorModel>(){
                    new DubbingAnchorModel("tx_101018", "智靖", "1", "https://txcdn.voice-app.example/audio/voicepersion/tx_101018_i.mp3", @"大家好，我是你们的录音主播智靖。大家都说我的低音很好听，很有磁性。喜欢我声音的朋友，快来试一试吧。",null, null, "1", "1,10,12", "zh", "数据加载中..." , "https://txcdn.voice-app.example/app/anchor_icon1/man_153.png", null, "0", "1", null,false,"0","0","0","","")},"0"),
                new AnchorTpyeModel("1","数据加载中...","1","1",new System.Collections.ObjectModel.ObservableCollection<DubbingAnchorModel>(){
                    new DubbingAnchorModel("tx_101018", "智靖", "1", "https://txcdn.voice-app.example/audio/voicepersion/tx_101018_i.mp3", @"大家好，我是你们的录音主播智靖。大家都说我的低音很好听，很有磁性。喜欢我声音的朋友，快来试一试吧。",null, null, "1", "1,10,12", "zh", "数据加载中..." , "https://txcdn.voice-app.example/app/anchor_icon1/man_153.png", null, "0", "1", null,false,"0","0","0","","")},"0"),
                new AnchorTpyeModel("1","数据加载中...","1","1",new System.Collections.ObjectModel.ObservableCollection<DubbingAnchorModel>(){
                    new DubbingAnchorModel("tx_101018", "智靖", "1", "https://txcdn.voice-app.example/audio/voicepersion/tx_101018_i.mp3", @"大家好，我是你们的录音主播智靖。大家都说我的低音很好听，很有磁性。喜欢我声音的朋友，快来试一试吧。",null, null, "1", "1,10,12", "zh", "数据加载中..." , "https://txcdn.voice-app.example/app/anchor_icon1/man_153.png", null, "0", "1", null,false,"0","0","0","","")},"0"),
                new AnchorTpyeModel("1","数据加载中...","1","1",new System.Collections.ObjectModel.ObservableCollection<DubbingAnchorModel>(){
                    new DubbingAnchorModel("tx_101018", "智靖", "1", "https://txcdn.voice-app.example/audio/voicepersion/tx_101018_i.mp3", @"大家好，我是你们的录音主播智靖。大家都说我的低音很好听，很有磁性。喜欢我声音的朋友，快来试一试吧。",null, null, "1", "1,10,12", "zh", "数据加载中..." , "https://txcdn.voice-app.example/app/anchor_icon1/man_153.png", null, "0", "1", null,false,"0","0","0","","")},"0"),
                new AnchorTpyeModel("1","数据加载中...","1","1",new System.Collections.ObjectModel.ObservableCollection<DubbingAnchorModel>(){
                    new DubbingAnchorModel("tx_101018", "智靖", "1", "https://txcdn.voice-app.example/audio/voicepersion/tx_101018_i.mp3", @"大家好，我是你们的录音主播智靖。大家都说我的低音很好听，很有磁性。喜欢我声音的朋友，快来试一试吧。",null, null, "1", "1,10,12", "zh", "数据加载中..." , "https://txcdn.voice-app.example/app/anchor_icon1/man_153.png", null, "0", "1", null,false,"0","0","0","","")},"0"),
                new AnchorTpyeModel("1","数据加载中...","1","1",new System.Collections.ObjectModel.ObservableCollection<DubbingAnchorModel>(){
                    new DubbingAnchorModel("tx_101018", "智靖", "1", "https://txcdn.voice-app.example/audio/voicepersion/tx_101018_i.mp3", @"大家好，我是你们的录音主播智靖。大家都说我的低音很好听，很有磁性。喜欢我声音的朋友，快来试一试吧。",null, null, "1", "1,10,12", "zh", "数据加载中..." , "https://txcdn.voice-app.example/app/anchor_icon1/man_153.png", null, "0", "1", null,false,"0","0","0","","")},"0"),
                new AnchorTpyeModel("1","数据加载中...","1","1",new System.Collections.ObjectModel.ObservableCollection<DubbingAnchorModel>(){
                    new DubbingAnchorModel("tx_101018", "智靖", "1", "https://txcdn.voice-app.example/audio/voicepersion/tx_101018_i.mp3", @"大家好，我是你们的录音主播智靖。大家都说我的低音很好听，很有磁性。喜欢我声音的朋友，快来试一试吧。",null, null, "1", "1,10,12", "zh", "数据加载中..." , "https://txcdn.voice-app.example/app/anchor_icon1/man_153.png", null, "0", "1", null,false,"0","0","0","","")},"0"),
                new AnchorTpyeModel("1","数据加载中...","1","1",new System.Collections.ObjectModel.ObservableCollection<DubbingAnchorModel>(){
                    new DubbingAnchorModel("tx_101018", "智靖", "1", "https://txcdn.voice-app.example/audio/voicepersion/tx_101018_i.mp3", @"大家好，我是你们的录音主播智靖。大家都说我的低音很好听，很有磁性。喜欢我声音的朋友，快来试一试吧。",null, null, "1", "1,10,12", "zh", "数据加载中..." , "https://txcdn.voice-app.example/app/anchor_icon1/man_153.png", null, "0", "1", null,false,"0","0","0","","")},"0"),
                new AnchorTpyeModel("1","数据加载中...","1","1",new System.Collections.ObjectModel.ObservableCollection<DubbingAnchorModel>(){
                    new DubbingAnchorModel("tx_101018", "智靖", "1", "https://txcdn.voice-app.example/audio/voicepersion/tx_101018_i.mp3", @"大家好，我是你们的录音主播智靖。大家都说我的低音很好听，很有磁性。喜欢我声音的朋友，快来试一试吧。",null, null, "1", "1,10,12", "zh", "数据加载中..." , "https://txcdn.voice-app.example/app/anchor_icon1/man_153.png", null, "0", "1", null,false,"0","0","0","","")},"0"),
                new AnchorTpyeModel("1","数据加载中...","1","1",new System.Collections.ObjectModel.ObservableCollection<DubbingAnchorModel>(){
                    new DubbingAnchorModel("tx_101018", "智靖", "1", "https://txcdn.voice-app.example/audio/voicepersion/tx_101018_i.mp3", @"大家好，我是你们的录音主播智靖。大家都说我的低音很好听，很有磁性。喜欢我声音的朋友，快来试一试吧。",null, null, "1", "1,10,12", "zh", "数据加载中..." , "https://txcdn.voice-app.example/app/anchor_icon1/man_153.png", null, "0", "1", null,false,"0","0","0","","")},"0"),
                new AnchorTpyeModel("1","数据加载中...","1","1",new System.Collections.ObjectModel.ObservableCollection<DubbingAnchorModel>(){
                    new DubbingAnchorModel("tx_101018", "智靖", "1", "https://txcdn.voice-app.example/audio/voicepersion/tx_101018_i.mp3", @"大家好，我是你们的录音主播智靖。大家都说我的低音很好听，很有磁性。喜欢我声音的朋友，快来试一试吧。",null, null, "1", "1,10,12", "zh", "数据加载中..." , "https://txcdn.voice-app.example/app/anchor_icon1/man_153.png", null, "0", "1", null,false,"0","0","0","","")},"0"),
                new AnchorTpyeModel("1","数据加载中...","1","1",new System.Collections.ObjectModel.ObservableCollection<DubbingAnchorModel>(){
                    new DubbingAnchorModel("tx_101018", "智靖", "1", "https://txcdn.voice-app.example/audio/voicepersion/tx_101018_i.mp3", @"大家好，我是你们的录音主播智靖。大家都说我的低音很好听，很有磁性。喜欢我声音的朋友，快来试一试吧。",null, null, "1", "1,10,12", "zh", "数据加载中..." , "https://txcdn.voice-app.example/app/anchor_icon1/man_153.png", null, "0", "1", null,false,"0","0","0","","")},"0")};

        /// <summary>
        /// Filled by SearchAnchor with anchors whose name contains the search text.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<DubbingAnchorModel> SearchAnchorDatas { get; set; } = new System.Collections.ObjectModel.ObservableCollection<DubbingAnchorModel>();

        /// <summary>
        /// Filled by CollectionAnchor with anchors whose names appear in the stored favorites.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<DubbingAnchorModel> CollectionAnchorDatas { get; set; } = new System.Collections.ObjectModel.ObservableCollection<DubbingAnchorModel>();

        /// <summary>
        /// A flat list with one model per anchor, whose type is the empty string. Search and
        /// favorites matching read from it, and initAnchorDatas saves it to the "AnchorDataList"
        /// setting.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<DubbingAnchorModel> AnchorDatas = new System.Collections.ObjectModel.ObservableCollection<DubbingAnchorModel>();

        public RelayCommandBase AnchorDatasCommand { get; set; }
        public RelayCommandBase SearchAnchorDatasCommand { get; set; }
        public RelayCommandBase CollectionAnchorDatasCommand { get; set; }

        /// <summary>
        /// initAnchorDatas is async void, so it runs only up to its first await and then returns.
        /// The commands are assigned while the loading continues, and all three can always execute.
        /// </summary>
        public AnchorViewModel()
        {
            initAnchorDatas();
            AnchorDatasCommand = new RelayCommandBase();
            AnchorDatasCommand.DoCanExecute = (o) => { return true; };
            AnchorDatasCommand.DoExecute = new System.Action<object>(Anchor);
            SearchAnchorDatasCommand = new RelayCommandBase();
            SearchAnchorDatasCommand.DoCanExecute = (o) => { return true; };
            SearchAnchorDatasCommand.DoExecute = new System.Action<object>(SearchAnchor);
            CollectionAnchorDatasCommand = new RelayCommandBase();
            CollectionAnchorDatasCommand.DoCanExecute = (o) => { return true; };
            CollectionAnchorDatasCommand.DoExecute = new System.Action<object>(CollectionAnchor); 

        }

        /// <summary>
        /// Loads the catalog in three steps: get the server version, load anchors into AnchorDatas
        /// and a per-type list, then load the type list and build one group per type. Because the
        /// method is async void, an exception after its first await is not seen by the constructor.
        /// </summary>
        private async void initAnchorDatas()
        {

            string LineAnchorDetailVersion = "";
            // The server version is read only when status is "0". On any other status, or when the
            // request fails, LineAnchorDetailVersion stays empty, which selects the bundled data below.
            JObject grayControl = null;
            try
            {
                // Any failure of the request is swallowed, so grayControl stays null and the
                // bundled data is used.
                grayControl = await RequestApi.GrayControl(null);
            }
            catch (Exception)
            {
            }
            if (grayControl?["status"]?.ToString() == "0")
            {
                LineAnchorDetailVersion = grayControl["AnchorDetailVersion"].ToString();
                // The server version is saved as a setting so other code can read the latest known
                // value.
                UserInfo.UpdateSettingString("LineAnchorDetailVersion", LineAnchorDetailVersion);
            }
            JObject anchorDatasHaveSampleObj;
            // This local version is read once, before either branch below can change it. The
            // type-loading branch later in the method therefore compares against the same old
            // value and takes the matching source.
            string LocalAnchorDetailVersion = UserInfo.GetSettingString("LocalAnchorDetailVersion").ToString();
            System.Collections.ObjectModel.Collection<DubbingAnchorModel> dubbingAnchorModels = new System.Collections.ObjectModel.Collection<DubbingAnchorModel>();
            // Three sources are possible. A server version of "236" or empty uses the bundled JSON
            // and records "236" as the local version. A server version that differs from the local
            // one is fetched and cached. Otherwise the cached JSON is reused. For example, server
            // "240" with local "236" fetches; on the next run, server "240" with local "240" reads
            // the cache.
            if (LineAnchorDetailVersion == "236" || LineAnchorDetailVersion == "" || LineAnchorDetailVersion == null)
            {
                var json = CommonDate.AnchorDatas;
                anchorDatasHaveSampleObj = JsonConvert.DeserializeObject<JObject>(json);
                // The bundled JSON is cached as well, so the cache branch has data if a later run
                // matches versions.
                UserInfo.UpdateSettingString("anchorDatas", json);
                UserInfo.UpdateSettingString("LocalAnchorDetailVersion", "236");
            }
            else if (LocalAnchorDetailVersion != LineAnchorDetailVersion)
            {
                anchorDatasHaveSampleObj = await RequestApi.getAnchorDatas(null);
                UserInfo.UpdateSettingString("anchorDatas", JsonConvert.SerializeObject(anchorDatasHaveSampleObj));
                UserInfo.UpdateSettingString("LocalAnchorDetailVersion", LineAnchorDetailVersion);
            }
            else
            {
                anchorDatasHaveSampleObj = JsonConvert.DeserializeObject<JObject>(UserInfo.GetSettingString("anchorDatas"));
            }
            // Each entry pairs an "anchor" object with its "sample" list.
            foreach (JObject anchorObj in (JArray)anchorDatasHaveSampleObj["anchors"])
            {
                JToken anchor = anchorObj["anchor"];
                JToken sampleObj = anchorObj["sample"];
                // A type-free copy for the flat AnchorDatas list, with no samples and a collection
                // flag of "0".
                DubbingAnchorModel anchorModel = new DubbingAnchorModel(anchor["id"].ToString(), anchor["name"].ToString(), anchor["vaild"].ToString(), anchor["url"].ToString(), anchor["desc"].ToString(), anchor["country"].ToString(), anchor["price"].ToString(), anchor["gender"].ToString(), "", anchor["lg"].ToString(), anchor["character"].ToString(), anchor["icon"].ToString(), anchor["tag"].ToString(), anchor["issvip"].ToString(), anchor["issrt"].ToString(), null, false, "0", "0", "0","","");
                AnchorDatas.Add(anchorModel);
                // The anchor's type is a comma-separated list, and one model is made per listed
                // type. An anchor typed "1,10,12" therefore lands in three groups.
                foreach (var type in anchor["type"].ToString().Split(new char[] { ',' }))
                {
                    System.Collections.ObjectModel.ObservableCollection<DubbingAnchorSampleModel> anchorSamples = null;
                    // Samples are built only for type "9". For every other type, anchorSamples
                    // stays null.
                    if ("9" == type)
                    {
                        anchorSamples = new System.Collections.ObjectModel.ObservableCollection<DubbingAnchorSampleModel>();
                        foreach (JToken sample in sampleObj)
                        {
                            // The mood icon path is built from the sample's style, e.g. a style of
                            // "x" gives "../Assets/Images/Mood/x.png".
                            DubbingAnchorSampleModel dubbingAnchorSampleModel = new DubbingAnchorSampleModel(sample["degree"].ToString(), sample["desc"].ToString(), sample["name"].ToString(), sample["style"].ToString(), sample["url"].ToString(), anchor["id"].ToString(), anchor["name"].ToString(), anchor["icon"].ToString(), anchor["issrt"].ToString(), "../Assets/Images/Mood/" + sample["style"].ToString() + ".png");

                            anchorSamples.Add(dubbingAnchorSampleModel);
                        }
                    }
                    // The mark becomes "1" when any stored favorite has the same name, otherwise
                    // it stays "0". The favorites JSON is parsed again for every anchor-and-type
                    // pair.
                    string sign = "0";
                    string collectionString = UserInfo.GetSettingString("collection");
                    if (collectionString != null && "" != collectionString)
                    {
                        var collectionModels = ((JArray)Newtonsoft.Json.JsonConvert.DeserializeObject(collectionString)).ToObject<System.Collections.ObjectModel.Collection<CollectionModel>>();
                        foreach (CollectionModel collectionModel in collectionModels)
                        {
                            if (collectionModel.name == anchor["name"].ToString())
                            {
                                sign = "1";
                            }
                        }
                    }
                    // The favorite mark computed above is passed into this per-type model, so
                    // grouped entries show their saved state.
                    DubbingAnchorModel dubbingAnchorModel = new DubbingAnchorModel(anchor["id"].ToString(), anchor["name"].ToString(), anchor["vaild"].ToString(), anchor["url"].ToString(), anchor["desc"].ToString(), anchor["country"].ToString(), anchor["price"].ToString(), anchor["gender"].ToString(), type, anchor["lg"].ToString(), anchor["character"].ToString(), anchor["icon"].ToString(), anchor["tag"].ToString(), anchor["issvip"].ToString(), anchor["issrt"].ToString(), anchorSamples, false, "0", sign, "0","","");
                    dubbingAnchorModels.Add(dubbingAnchorModel);
                }
            }
            UserInfo.UpdateSettingString("AnchorDataList", Newtonsoft.Json.JsonConvert.SerializeObject(AnchorDatas));
            // Groups the per-type models by their type string; each group feeds the type with the
            // same key below.
            var groupedData = dubbingAnchorModels.GroupBy(item => item.type);
            JObject anchorTpyesObj = null;
            // Uses the same three-way source choice as the anchor data, with the same version
            // values, so anchors and types always come from matching sources.
            if (LineAnchorDetailVersion == "236" || LineAnchorDetailVersion == "" || LineAnchorDetailVersion == null)
            {
                var typesJson = CommonDate.AnchorTpyesDatas;
                anchorTpyesObj = JsonConvert.DeserializeObject<JObject>(typesJson);
                UserInfo.UpdateSettingString("anchorTpyes", typesJson);
            }
            else if (LocalAnchorDetailVersion != LineAnchorDetailVersion)
            {
                anchorTpyesObj = await RequestApi.getAnchorType(null);
                UserInfo.UpdateSettingString("anchorTpyes", JsonConvert.SerializeObject(anchorTpyesObj));
            }
            else
            {
                anchorTpyesObj = JsonConvert.DeserializeObject<JObject>(UserInfo.GetSettingString("anchorTpyes"));
            }
            // The placeholders are cleared only after both data sets are loaded, so the UI keeps
            // showing them until then.
            AnchorTpyesDatas.Clear();

            foreach (JObject anchorType in (JArray)anchorTpyesObj["items"])
            {
                // Looks up the anchors whose type matches this item's type.
                var anchorTpye = groupedData.FirstOrDefault(g => g.Key == anchorType["type"].ToString());
                string showSample = "0";
                // Only type "9" groups are flagged to show samples, matching the sample building
                // above.
                if (anchorType["type"].ToString() == "9")
                {
                    showSample = "1";
                }
                py.Models.AnchorTpyeModel anchorTpyeModel = new py.Models.AnchorTpyeModel(anchorType["id"].ToString(), anchorType["name"].ToString(), anchorType["type"].ToString(), anchorType["tag"].ToString(), new System.Collections.ObjectModel.ObservableCollection<DubbingAnchorModel>(anchorTpye.ToList()),showSample);
                AnchorTpyesDatas.Add(anchorTpyeModel);
            }
        }

        /// <summary>
        /// Shows the full list and hides the other two. It leaves the checked flags unchanged and
        /// has no await, so it runs synchronously.
        /// </summary>
        private async void Anchor(object o)
        {
            ShowSearchAnchorDatasResult = "Collapsed";
            ShowCollectionAnchorDatasResult = "Collapsed";
            ShowAnchorDatasResult = "Visible";
        }
        /// <summary>
        /// The command parameter is the search text. Empty text returns to the full list and resets
        /// the checked flags.
        /// </summary>
        private async void SearchAnchor(object o)
        {
            if ("" == o.ToString())
            {
                ShowSearchAnchorDatasResult = "Collapsed";
                ShowAnchorDatasResult = "Visible";
                IsAnchorListChecked = "True";
                IsCollectionAnchorListChecked = "False";
                return;
            }
            SearchAnchorDatas.Clear();
            // Contains is an ordinal, case-sensitive substring match on the name.
            var searchAnchorDatas = AnchorDatas.Where(a => a.name.Contains(o.ToString())).ToList();
            foreach (var searchAnchorData in searchAnchorDatas)
            {
                // This changes the shared models in AnchorDatas themselves, so the value "2" stays
                // until CollectionAnchor sets matching ones to "1".
                searchAnchorData.collection = "2";
            }
            SearchAnchorDatas.AddRange(searchAnchorDatas);
            ShowSearchAnchorDatasResult = "Visible";
            ShowCollectionAnchorDatasResult = "Collapsed";
            ShowAnchorDatasResult = "Collapsed";
        }

        /// <summary>
        /// Shows the favorites. When none are stored, it falls back to the full list, and shows a
        /// message only when called with a null parameter.
        /// </summary>
        public async void CollectionAnchor(object o)
        {
            string collection = UserInfo.GetSettingString("collection");
            if ("" == collection || null == collection)
            {
                IsAnchorListChecked = "True";
                IsCollectionAnchorListChecked = "False";
                if (null == o)
                {
                    Anchor(null);
                    MessageBox.Show("收藏列表为空");
                    return;
                }
                // A non-null caller, such as CancelCollection passing "1", returns to the full
                // list without a message.
                Anchor(null);
                return;
            }
            CollectionAnchorDatas.Clear();
            // The list is rebuilt in stored order, and each stored name pulls in every anchor with
            // that exact name. A name stored twice therefore appears twice.
            foreach (CollectionModel collectionModel in ((JArray)Newtonsoft.Json.JsonConvert.DeserializeObject(collection)).ToObject<System.Collections.ObjectModel.Collection<CollectionModel>>())
            {
                var collectionAnchorDatas = AnchorDatas.Where(a => a.name == collectionModel.name).ToList();
                foreach (var collectionAnchorData in collectionAnchorDatas)
                {
                    collectionAnchorData.collection = "1";
                }
                CollectionAnchorDatas.AddRange(collectionAnchorDatas);
            }
            ShowSearchAnchorDatasResult = "Collapsed";
            ShowCollectionAnchorDatasResult = "Visible";
            ShowAnchorDatasResult = "Collapsed";
            IsAnchorListChecked = "False";
            IsCollectionAnchorListChecked = "True";
        }


        /// <summary>
        /// Adds the given anchor to favorites. It marks matching entries in the type groups, where
        /// both id and name must match, then appends a record to the stored JSON array. Nothing
        /// prevents the same anchor from being stored more than once.
        /// </summary>
        public void Collection(object o)
        {
            DubbingAnchorModel anchor = (DubbingAnchorModel)o;
            foreach (AnchorTpyeModel anchorTpye in AnchorTpyesDatas)
            {
                foreach (DubbingAnchorModel anchorData in anchorTpye.anchorDatas)
                {
                    if (anchorData.id == anchor.id && anchorData.name == anchor.name)
                    {
                        anchorData.Collection = "1";
                    }
                }
            }
            // The record keeps type, id and name, but the other methods match favorites by name
            // alone.
            py.Models.CollectionModel collectionModel = new py.Models.CollectionModel(anchor.type, anchor.id, anchor.name);
            string collection = UserInfo.GetSettingString("collection");
            // With no stored favorites, a new array holding just this record is written.
            if ("" == collection || null == collection)
            {
                System.Collections.ObjectModel.Collection<py.Models.CollectionModel> collectionModels
                    = new System.Collections.ObjectModel.Collection<py.Models.CollectionModel>() { collectionModel };
                UserInfo.UpdateSettingString("collection", Newtonsoft.Json.JsonConvert.SerializeObject(collectionModels));
                return;
            }
            System.Collections.ObjectModel.Collection<py.Models.CollectionModel> storedModels = ((JArray)Newtonsoft.Json.JsonConvert.DeserializeObject(collection)).ToObject<System.Collections.ObjectModel.Collection<py.Models.CollectionModel>>();
            storedModels.Add(collectionModel);
            UserInfo.UpdateSettingString("collection", Newtonsoft.Json.JsonConvert.SerializeObject(storedModels));
        }

        /// <summary>
        /// Removes the given anchor from favorites by name alone. Every same-named entry in every
        /// group is unmarked, and every stored record with that name is dropped.
        /// </summary>
        public void CancelCollection(object o)
        {
            DubbingAnchorModel anchor = (DubbingAnchorModel)o;
            foreach (AnchorTpyeModel anchorTpye in AnchorTpyesDatas)
            {
                foreach (DubbingAnchorModel anchorData in anchorTpye.anchorDatas)
                {
                    if (anchorData.name == anchor.name)
                    {
                        anchorData.Collection = "0";
                    }
                }
            }
            string collection = UserInfo.GetSettingString("collection");
            if ("" == collection || null == collection)
            {
                return;
            }
            System.Collections.ObjectModel.Collection<py.Models.CollectionModel> storedModels = ((JArray)Newtonsoft.Json.JsonConvert.DeserializeObject(collection)).ToObject<System.Collections.ObjectModel.Collection<py.Models.CollectionModel>>();
            for (int i = 0; i < storedModels.Count; i++)
            {
                if (storedModels[i].name == anchor.name)
                {
                    storedModels.RemoveAt(i);
                    // Stepping back after RemoveAt keeps the element that shifted into index i
                    // from being skipped. For [A, A, B], removing A deletes index 0, steps back to
                    // 0 and deletes again, leaving [B].
                    i--;
                }
            }
            // An empty list is stored as an empty string rather than "[]", which the empty checks
            // in the other methods treat as no favorites.
            if (storedModels.Count == 0)
            {
                UserInfo.UpdateSettingString("collection", "");
            }
            else
            {
                UserInfo.UpdateSettingString("collection", Newtonsoft.Json.JsonConvert.SerializeObject(storedModels));
            }

            // The favorites view is refreshed only while it is shown. The parameter "1" avoids the
            // empty-list message and switches back to the full list when the last favorite is
            // removed.
            if(showCollectionAnchorDatasResult == "Visible")
            {
                CollectionAnchor("1");
            }
        }
    }
}
