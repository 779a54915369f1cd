/*
 * Loads twelve lists of background-music entries into observable collections, either from JSON
 * stored in user settings or, when none is stored, from an online request. The constructor starts
 * the load. When the first setting key holds text, the lists are rebuilt from keys 1 through 12
 * straight away. Otherwise the response's items array is fetched, its first twelve elements fill
 * the collections in order, and the results are written back to the settings, which sends later
 * instances down the stored path. Failures in the online path show a notification instead of
 * propagating.
 */
using HandyControl.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.SS.Formula.Functions;
using py.Api;
using py.Models;
using py.Utils;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace py.Common
{
    /// <summary>
    /// Holds the twelve music lists as public properties, and its constructor fills them without
    /// any further call being needed.
    /// </summary>
    public class BackgroundMusicViewModel : ViewModelBase
    {
        /// <summary>
        /// Each numbered collection N is paired with element N-1 of the online items array and with
        /// the setting key BackgroundMusicDatasN. For example, backgroundMusicDatas3 comes from
        /// items[2] and is stored under BackgroundMusicDatas3. The initializers give every list an
        /// empty instance, so the lists are never null while a fetch is still pending or after it
        /// fails.
        /// </summary>
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas1 { get; set; }=new ObservableCollection<BackgroundMusicModel>();
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas2 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas3 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas4 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas5 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas6 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas7 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas8 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas9 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas10 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas11 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas12 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        /// <summary>
        /// The stored-settings branch contains no await, so it runs to the end before the
        /// constructor returns. Only the online branch finishes later, adding entries to the
        /// existing collection instances as they arrive.
        /// </summary>
        public BackgroundMusicViewModel()
        {
            initBackgroundMusicDatas();
        }
        /// <summary>
        /// The method is async void, called from the constructor, so the constructor returns before
        /// the online fetch completes. A failed fetch or fill is caught here and reported.
        /// </summary>
        private async void initBackgroundMusicDatas()
        {
            // Only key 1 is tested for content. Keys 2 to 12 are read on the assumption that they
            // were written together with key 1, as the online branch below does.
            if (UserInfo.GetSettingString("BackgroundMusicDatas1")!=""&&UserInfo.GetSettingString("BackgroundMusicDatas1")!=null)
            {
                // The cast needs the stored text to be a JSON array. Nothing in this branch is
                // wrapped in try, so a parse or cast failure here does not turn into the
                // notification used below.
                var jArray = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas1"));
                // ToObject builds a new collection, and the property is reassigned rather than
                // filled. Anything that captured the earlier empty instance keeps that instance.
                backgroundMusicDatas1 = jArray.ToObject<ObservableCollection<BackgroundMusicModel>>();
                // This repeats the same deserialize-and-replace step for each remaining key in
                // order, up to key 12.
                var jArray2 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas2"));
                backgroundMusicDatas2 = jArray2.ToObject<ObservableCollection<BackgroundMusicModel>>();
                var jArray3 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas3"));
                backgroundMusicDatas3 = jArray3.ToObject<ObservableCollection<BackgroundMusicModel>>();
                var jArray4 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas4"));
                backgroundMusicDatas4 = jArray4.ToObject<ObservableCollection<BackgroundMusicModel>>();
                var jArray5 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas5"));
                backgroundMusicDatas5 = jArray5.ToObject<ObservableCollection<BackgroundMusicModel>>();
                var jArray6 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas6"));
                backgroundMusicDatas6 = jArray6.ToObject<ObservableCollection<BackgroundMusicModel>>();
                var jArray7 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas7"));
                backgroundMusicDatas7 = jArray7.ToObject<ObservableCollection<BackgroundMusicModel>>();
                var jArray8 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas8"));
                backgroundMusicDatas8 = jArray8.ToObject<ObservableCollection<BackgroundMusicModel>>();
                var jArray9 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas9"));
                backgroundMusicDatas9 = jArray9.ToObject<ObservableCollection<BackgroundMusicModel>>();
                var jArray10 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas10"));
                backgroundMusicDatas10 = jArray10.ToObject<ObservableCollection<BackgroundMusicModel>>();
                var jArray11 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas11"));
                backgroundMusicDatas11 = jArray11.ToObject<ObservableCollection<BackgroundMusicModel>>();
                var jArray12 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas12"));
                backgroundMusicDatas12 = jArray12.ToObject<ObservableCollection<BackgroundMusicModel>>();
            }
            else
            {
                // Declared outside the try so the action below can capture it. The catch returns,
                // so the variable is always assigned by the time the action runs.
                JObject BgmDatas;
                try
                {
                    // A null argument is passed to the query. The response is treated as a JSON
                    // object whose "items" array has at least twelve elements, each with an "item"
                    // array of entries.
                    BgmDatas = await RequestApi.queryOnlineMusicList(null);
                }
                catch (Exception)
                {
                    // On a request failure the method stops here. All twelve collections stay
                    // empty and nothing is written to settings, so the next construction tries the
                    // online fetch again.
                    Growl.Info("服务器请求失败", "");
                    return;
                }
                // Both the filling and the saving are packed into one delegate so they run
                // together on the dispatcher thread. The settings are then written only after all
                // twelve lists have been filled.
                Action action = () =>
                {
                    // Positions 0 to 11 of this array map, in order, to collections 1 to 12. A
                    // response with fewer than twelve elements fails on the first missing index.
                    var items = BgmDatas["items"];
                    // Each element of the inner "item" array becomes one model built from its id,
                    // name and url. For example, three entries in items[0]["item"] add three
                    // models to backgroundMusicDatas1, in array order.
                    foreach (JObject item in (JArray)items[0]["item"])
                    {
                        // An entry that lacks id, name or url makes the indexer yield null, and
                        // the ToString call then throws. Dispatcher.Invoke passes that exception
                        // back out, where the outer catch reports it, leaving the earlier lists
                        // filled and the settings unwritten.
                        BackgroundMusicModel backgroundMusicModel = new BackgroundMusicModel(item["id"].ToString(),
                                                                                     item["name"].ToString(),
                                                                                     item["url"].ToString());
                        // The model is added to the existing instance rather than replacing it, so
                        // a view already bound to the collection receives add notifications.
                        backgroundMusicDatas1.Add(backgroundMusicModel);
                    }
                    // This is the same mapping as the first loop, for items[1] into list 2. Each
                    // later loop moves the index and the target list forward by one.
                    foreach (JObject item in (JArray)items[1]["item"])
                    {
                        BackgroundMusicModel backgroundMusicModel = new BackgroundMusicModel(item["id"].ToString(),
                                                                                     item["name"].ToString(),
                                                                                     item["url"].ToString());
                        backgroundMusicDatas2.Add(backgroundMusicModel);
                    }
                    foreach (JObject item in (JArray)items[2]["item"])
                    {
                        BackgroundMusicModel backgroundMusicModel = new BackgroundMusicModel(item["id"].ToString(),
                                                                                     item["name"].ToString(),
                                                                                     item["url"].ToString());
                        backgroundMusicDatas3.Add(backgroundMusicModel);
                    }
                    foreach (JObject item in (JArray)items[3]["item"])
                    {
                        BackgroundMusicModel backgroundMusicModel = new BackgroundMusicModel(item["id"].ToString(),
                                                                                     item["name"].ToString(),
                                                                                     item["url"].ToString());
                        backgroundMusicDatas4.Add(backgroundMusicModel);
                    }
                    foreach (JObject item in (JArray)items[4]["item"])
                    {
                        BackgroundMusicModel backgroundMusicModel = new BackgroundMusicModel(item["id"].ToString(),
                                                                                     item["name"].ToString(),
                                                                                     item["url"].ToString());
                        backgroundMusicDatas5.Add(backgroundMusicModel);
                    }
                    foreach (JObject item in (JArray)items[5]["item"])
                    {
                        BackgroundMusicModel backgroundMusicModel = new BackgroundMusicModel(item["id"].ToString(),
                                                                                     item["name"].ToString(),
                                                                                     item["url"].ToString());
                        backgroundMusicDatas6.Add(backgroundMusicModel);
                    }
                    foreach (JObject item in (JArray)items[6]["item"])
                    {
                        BackgroundMusicModel backgroundMusicModel = new BackgroundMusicModel(item["id"].ToString(),
                                                                                     item["name"].ToString(),
                                                                                     item["url"].ToString());
                        backgroundMusicDatas7.Add(backgroundMusicModel);
                    }
                    foreach (JObject item in (JArray)items[7]["item"])
                    {
                        BackgroundMusicModel backgroundMusicModel = new BackgroundMusicModel(item["id"].ToString(),
                                                                                     item["name"].ToString(),
                                                                                     item["url"].ToString());
                        backgroundMusicDatas8.Add(backgroundMusicModel);
                    }
                    foreach (JObject item in (JArray)items[8]["item"])
                    {
                        BackgroundMusicModel backgroundMusicModel = new BackgroundMusicModel(item["id"].ToString(),
                                                                                     item["name"].ToString(),
                                                                                     item["url"].ToString());
                        backgroundMusicDatas9.Add(backgroundMusicModel);
                    }
                    foreach (JObject item in (JArray)items[9]["item"])
                    {
                        BackgroundMusicModel backgroundMusicModel = new BackgroundMusicModel(item["id"].ToString(),
                                                                                     item["name"].ToString(),
                                                                                     item["url"].ToString());
                        backgroundMusicDatas10.Add(backgroundMusicModel);
                    }
                    foreach (JObject item in (JArray)items[10]["item"])
                    {
                        BackgroundMusicModel backgroundMusicModel = new BackgroundMusicModel(item["id"].ToString(),
                                                                                     item["name"].ToString(),
                                                                                     item["url"].ToString());
                        backgroundMusicDatas11.Add(backgroundMusicModel);
                    }
                    // This is the last mapped element. Any elements after index 11 in the response
                    // are ignored.
                    foreach (JObject item in (JArray)items[11]["item"])
                    {
                        BackgroundMusicModel backgroundMusicModel = new BackgroundMusicModel(item["id"].ToString(),
                                                                                     item["name"].ToString(),
                                                                                     item["url"].ToString());
                        backgroundMusicDatas12.Add(backgroundMusicModel);
                    }
                    // Each list is serialized to a JSON array under its matching key. These are
                    // the strings the cached branch reads back with a JArray cast. Once key 1 is
                    // non-empty, later instances skip the network request.
                    UserInfo.UpdateSettingString("BackgroundMusicDatas1",JsonConvert.SerializeObject(backgroundMusicDatas1));
                    UserInfo.UpdateSettingString("BackgroundMusicDatas2", JsonConvert.SerializeObject(backgroundMusicDatas2));
                    UserInfo.UpdateSettingString("BackgroundMusicDatas3", JsonConvert.SerializeObject(backgroundMusicDatas3));
                    UserInfo.UpdateSettingString("BackgroundMusicDatas4", JsonConvert.SerializeObject(backgroundMusicDatas4));
                    UserInfo.UpdateSettingString("BackgroundMusicDatas5", JsonConvert.SerializeObject(backgroundMusicDatas5));
                    UserInfo.UpdateSettingString("BackgroundMusicDatas6", JsonConvert.SerializeObject(backgroundMusicDatas6));
                    UserInfo.UpdateSettingString("BackgroundMusicDatas7", JsonConvert.SerializeObject(backgroundMusicDatas7));
                    UserInfo.UpdateSettingString("BackgroundMusicDatas8", JsonConvert.SerializeObject(backgroundMusicDatas8));
                    UserInfo.UpdateSettingString("BackgroundMusicDatas9", JsonConvert.SerializeObject(backgroundMusicDatas9));
                    UserInfo.UpdateSettingString("BackgroundMusicDatas10", JsonConvert.SerializeObject(backgroundMusicDatas10));
                    UserInfo.UpdateSettingString("BackgroundMusicDatas11", JsonConvert.SerializeObject(backgroundMusicDatas11));
                    // Key 12 is written last. A failure partway through the saves can leave key 1
                    // set while later keys keep their old values.
                    UserInfo.UpdateSettingString("BackgroundMusicDatas12", JsonConvert.SerializeObject(backgroundMusicDatas12));
                }
                ;
                try
                {
                    // Task.Run moves to a pool thread, and Dispatcher.Invoke then runs the action
                    // synchronously on the application's dispatcher thread, so the observable
                    // collections are changed on that thread. Awaiting the task carries any
                    // exception thrown by the action back to this method.
                    await Task.Run(() =>
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(action);
                    });
                }
                catch (Exception)
                {
                    // Reached when the response has an unexpected shape or a model cannot be
                    // built. Lists filled before the failure keep their entries, and settings
                    // written before it keep their new values.
                    Growl.Info("服务器请求失败", "");
                }
            }
            
        }
    }
}
