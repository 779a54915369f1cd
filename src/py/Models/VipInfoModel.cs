/*
 * Describes one VIP product: its position index, title, product id, price and promotion price,
 * quantity, text size and product type, plus whether it is checked.
 */
namespace py.Models
{
    public class VipInfoModel
    {
        public int index { get; set; }
        public string title { get; set; }
        public string productId { get; set; }
        public string price { get; set; }
        public string promotionPrice { get; set; }
        public string quantity { get; set; }
        public string textsize { get; set; }
        public string productType { get; set; }
        /// <summary>
        /// This is a plain property with no change notification, so a view bound to it will not see
        /// later changes made in code.
        /// </summary>
        public bool isChecked { get; set; }
        /// <summary>
        /// Prices and quantity stay strings; isChecked defaults to false when omitted.
        /// </summary>
        public VipInfoModel(
            int index,
            string title,
            string productId,
            string price,
            string promotionPrice,
            string quantity,
            string textsize,
            string productType,
            bool isChecked = false
        ) {
            this.index = index;
            this.title = title;
            this.productId = productId;
            this.price = price;
            this.promotionPrice = promotionPrice;
            this.quantity = quantity;
            this.textsize = textsize;
            this.productType = productType;
            this.isChecked = isChecked;
        }
    }
}
