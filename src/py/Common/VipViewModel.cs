/*
 * Fills four purchase-option lists at construction from two server queries: text packages, and vip
 * products split by productType "2", "3" and "4". Both methods are async void and start their
 * requests in turn, so each list fills whenever its own request returns. Both walk the server
 * array from the end, so the last product becomes index 0 and is the preselected one. A failed
 * request or a missing field shows a notice, and a list keeps any entries added before the error.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace py.Common
{
    using Newtonsoft.Json.Linq;
    using py.Api;
    using py.Models;
    using System;
    using System.Collections.ObjectModel;
    using System.Runtime.CompilerServices;

    public class VipViewModel
    {
        /// <summary>
        /// Type "2" products. Index 0 is selected.
        /// </summary>
        public ObservableCollection<VipInfoModel> VipInfoModels { get; set; } = new ObservableCollection<VipInfoModel>();
        /// <summary>
        /// Type "3" products, indexed from 0, with index 0 selected.
        /// </summary>
        public ObservableCollection<VipInfoModel> SVipInfoModels { get; set; } = new ObservableCollection<VipInfoModel>();
        /// <summary>
        /// Type "4" at index 0, selected, followed by the type "3" products indexed from 1, none
        /// selected.
        /// </summary>
        public ObservableCollection<VipInfoModel> SVipInfoModels_ { get; set; } = new ObservableCollection<VipInfoModel>();
        public ObservableCollection<VipInfoModel> CharacterInfoModels { get; set; } = new ObservableCollection<VipInfoModel>();
        public VipViewModel()
        {
            initVipDatas();
            initCharacterPackDatas();
        }

        #region 初始化字符数据
        /// <summary>
        /// The reverse walk with j counting up numbers items by reversed position. For server order
        /// [A, B, C] the list is C (0, selected), B (1), A (2).
        /// </summary>
        private async void initCharacterPackDatas()
        {
            try
            {
                JObject queryTextPackageResult = await RequestApi.queryTextPackage();
                // If "product" is missing or not an array, the cast or Count throws and the catch
                // shows the notice.
                JArray data = (JArray)queryTextPackageResult["product"];
                int dataLength = data.Count;
                int j = 0;
                for (int i = dataLength - 1; i >= 0; i--)
                {
                    JObject item = (JObject)data[i];
                    int index = j++;
                    bool isSelected = false;
                    if (index == 0)
                    {
                        isSelected = true;
                    }
                    // The original price is shown with the "原价" prefix. The promotion price is
                    // passed through unchanged.
                    CharacterInfoModels.Add(new VipInfoModel(index, item["title"].ToString(), item["productId"].ToString(), "原价" + item["price"].ToString(), item["promotionPrice"].ToString(), item["quantity"].ToString(), item["textsize"].ToString(), item["productType"].ToString(), isSelected));
                }
            }
            catch (Exception)
            {
                HandyControl.Controls.Growl.Info("服务器请求失败", "");
            }
        }
        #endregion

        #region 初始化Vip数据
        private async void initVipDatas()
        {
            try
            {
                JObject queryProductInfoResult = await RequestApi.queryProductInfo();
                JArray data = (JArray)queryProductInfoResult["product"];
                int dataLength = data.Count;
                int vipIndex = 0;
                // vipIndex counts type "2", svipIndex counts type "3" in SVipInfoModels, and
                // svipListIndex counts type "3" in SVipInfoModels_ starting at 1. Index 0 there is
                // kept for the type "4" entry.
                int svipIndex = 0;
                int svipListIndex = 1;
                // This is the same reverse walk, but each type keeps its own counter, so indexes
                // are per list and not positions in the server array.
                for (int i = dataLength - 1; i >= 0; i--)
                {
                    JObject item = (JObject)data[i];
                    // Product types other than "2", "3" and "4" are ignored.
                    if (item["productType"].ToString().Equals("2"))
                    {
                        // The first type "2" product reached, which is the last one in the server
                        // array, gets index 0 and is selected.
                        int index = vipIndex++;
                        bool isSelected = false;
                        if (index == 0)
                        {
                            isSelected = true;
                        }
                        VipInfoModels.Add(new VipInfoModel(index, item["title"].ToString(), item["productId"].ToString(), "原价" + item["price"].ToString(), item["promotionPrice"].ToString(), item["quantity"].ToString(), item["textsize"].ToString(), item["productType"].ToString(), isSelected));
                    }
                    else if (item["productType"].ToString().Equals("3"))
                    {
                        // Each type "3" product is added twice, with separate counters. For
                        // example, the first one reached is index 0 and selected in SVipInfoModels
                        // but index 1 and unselected in SVipInfoModels_.
                        int index1 = svipIndex++;
                        int index2 = svipListIndex++;
                        bool isSelected = false;
                        if (index1 == 0)
                        {
                            isSelected = true;
                        }
                        SVipInfoModels.Add(new VipInfoModel(index1, item["title"].ToString(), item["productId"].ToString(), "原价" + item["price"].ToString(), item["promotionPrice"].ToString(), item["quantity"].ToString(), item["textsize"].ToString(), item["productType"].ToString(), isSelected));
                        SVipInfoModels_.Add(new VipInfoModel(index2, item["title"].ToString(), item["productId"].ToString(), "原价" + item["price"].ToString(), item["promotionPrice"].ToString(), item["quantity"].ToString(), item["textsize"].ToString(), item["productType"].ToString(), false));
                    }
                    else if (item["productType"].ToString().Equals("4"))
                    {
                        // The entry is inserted at the front whenever it is reached. For server
                        // order [3a, 4, 3b], SVipInfoModels_ ends as [4 (0), 3b (1), 3a (2)].
                        SVipInfoModels_.Insert(0, new VipInfoModel(0, item["title"].ToString(), item["productId"].ToString(), "原价" + item["price"].ToString(), item["promotionPrice"].ToString(), item["quantity"].ToString(), item["textsize"].ToString(), item["productType"].ToString(), true));
                    }
                }
            }
            catch (Exception)
            {
                // Lists filled before the error keep their entries.
                HandyControl.Controls.Growl.Info("服务器请求失败", "");
            }
        }

        #endregion

    }
}
