/*
 * Loads membership and character-pack offers from the service into four lists for a purchase
 * screen. The constructor starts both loaders without waiting, so they run independently and the
 * lists fill as each response arrives. Each loader walks the response's "product" array from last
 * to first, so list order is the reverse of the service order. The first entry added to a list is
 * marked checked so that it starts selected.
 */
using Newtonsoft.Json.Linq;
using sylelix.Api;
using sylelix.Models;
using System;
using System.Collections.ObjectModel;

namespace sylelix.Common
{
    public class VipViewModel
    {
        public ObservableCollection<VipInfoModel> VipInfoModels { set; get; } = new ObservableCollection<VipInfoModel>();
        public ObservableCollection<VipInfoModel> SVipInfoModels { set; get; } = new ObservableCollection<VipInfoModel>();
        public ObservableCollection<VipInfoModel> SVipInfoModels_ { set; get; } = new ObservableCollection<VipInfoModel>();
        public ObservableCollection<VipInfoModel> CharacterInfoModels { set; get; } = new ObservableCollection<VipInfoModel>();

        public VipViewModel()
        {
            this.initVipDatas();
            this.initCharacterPackDatas();
        }

        /// <summary>
        /// Every product is added whatever its productType. Ids count up from 0 in walk order, so
        /// for products [A, B, C] the list becomes C(0, checked), B(1), A(2).
        /// </summary>
        private async void initCharacterPackDatas()
        {
            var jsonResult = await RequestApi.queryTextPackage();
            JArray array = (JArray)jsonResult["product"];
            bool isChecked = false;
            int index = 0;
            for (int i = array.Count - 1; i >= 0; i--)
            {
                JObject product = (JObject)array[i];
                isChecked = false;
                if (index == 0)
                {
                    isChecked = true;
                }
                // The original price gets a display label in front; the promotion price and the
                // other fields are kept as the service's text.
                CharacterInfoModels.Add(new VipInfoModel(index++, product["title"].ToString(), product["productId"].ToString(), "原价" + product["price"].ToString(), product["promotionPrice"].ToString(), product["quantity"].ToString(), product["textsize"].ToString(), product["productType"].ToString(), isChecked));
            }
        }

        private async void initVipDatas()
        {
            var jsonResult = await RequestApi.queryProductInfo();
            JArray array = (JArray)jsonResult["product"];
            // Separate counters: vipIndex numbers type "2" entries and svipIndex type "3" entries,
            // both from 0. svipListIndex numbers the SVipInfoModels_ copies from 1; index stays 0,
            // which keeps position and id 0 for type "4".
            int vipIndex = 0;
            int svipIndex = 0;
            bool isChecked = false;
            int index = 0;
            int svipListIndex = 1;
            for (int i = array.Count - 1; i >= 0; i--)
            {
                var product = (JObject)array[i];
                // Only productType "2", "3" and "4" are used; any other product is skipped.
                if (product["productType"].ToString().Equals("2"))
                {
                    isChecked = false;
                    if (vipIndex == 0)
                    {
                        isChecked = true;
                    }
                    VipInfoModels.Add(new VipInfoModel(vipIndex++, product["title"].ToString(), product["productId"].ToString(), "原价" + product["price"].ToString(), product["promotionPrice"].ToString(), product["quantity"].ToString(), product["textsize"].ToString(), product["productType"].ToString(), isChecked));
                }
                else if (product["productType"].ToString().Equals("3"))
                {
                    isChecked = false;
                    if (svipIndex == 0)
                    {
                        isChecked = true;
                    }
                    SVipInfoModels.Add(new VipInfoModel(svipIndex++, product["title"].ToString(), product["productId"].ToString(), "原价" + product["price"].ToString(), product["promotionPrice"].ToString(), product["quantity"].ToString(), product["textsize"].ToString(), product["productType"].ToString(), isChecked));
                    // Type "3" products also go into SVipInfoModels_, where they are never
                    // checked.
                    SVipInfoModels_.Add(new VipInfoModel(svipListIndex++, product["title"].ToString(), product["productId"].ToString(), "原价" + product["price"].ToString(), product["promotionPrice"].ToString(), product["quantity"].ToString(), product["textsize"].ToString(), product["productType"].ToString(), false));
                }
                else if (product["productType"].ToString().Equals("4"))
                {
                    // Each type "4" product is inserted at position 0 with id 0 and checked. For
                    // [P0 type 3, P1 type 4, P2 type 3] the walk adds P2(1), then puts P1 in
                    // front, then adds P0(2), giving SVipInfoModels_ = P1(0, checked), P2(1),
                    // P0(2).
                    SVipInfoModels_.Insert(index, new VipInfoModel(index, product["title"].ToString(), product["productId"].ToString(), "原价" + product["price"].ToString(), product["promotionPrice"].ToString(), product["quantity"].ToString(), product["textsize"].ToString(), product["productType"].ToString(), true));
                }
            }
        }
    }
}
