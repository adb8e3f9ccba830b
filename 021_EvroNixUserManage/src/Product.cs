/*
 * Holds one product's ids, prices, period, display flags and size as a bindable object for a
 * Telerik-based UI. It inherits ViewModelBase, and each property with a backing field calls
 * OnPropertyChanged with its own name on every set, even when the value is unchanged. The
 * auto-properties (id, productID, effectivePeriod, effectivePeriodShow, monthPrice,
 * PriceTipMessage, reducedRate) send no notification, so a bound view picks up their values only
 * when it first binds or re-reads them.
 */
using Telerik.Windows.Controls;

namespace EvroNix.UserManage
{
    /// <summary>
    /// 商品对象
    /// </summary>
    public class Product : ViewModelBase
    {
        public Product()
        {
            // Assigning through the property rather than _Height raises a Height notification, so
            // every new instance starts 70 tall while Width stays at its default of 0.
            this.Height = 70;
        }
        /// <summary>
        /// id
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 商品Id
        /// </summary>
        public string productID { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string _productName;
        /// <summary>
        /// 商品名称
        /// </summary>
        public string productName
        {
            get { return _productName; }
            set
            {
                _productName = value;
                // The literal must match the property name exactly or bound views will not
                // refresh, so renaming the property means changing this string too.
                OnPropertyChanged("productName");
            }
        }
        /// <summary>
        /// 有效期
        /// </summary>
        public string effectivePeriod { get; set; }

        /// <summary>
        /// Like the other auto-properties, changing this after binding does not notify the view.
        /// </summary>
        public string effectivePeriodShow { get; set; }
        /// <summary>
        /// 划线价
        /// </summary>
        private string _oPrice;
        /// <summary>
        /// 折前单价
        /// </summary>
        public string oPrice
        {
            get { return _oPrice; }
            set
            {
                _oPrice = value;
                // Prices are held as strings, so no numeric parsing, formatting or range check
                // happens on assignment.
                OnPropertyChanged("oPrice");
            }
        }

        /// <summary>
        /// 折后单价
        /// </summary>
        public string _price;

        /// <summary>
        /// 折后单价
        /// </summary>
        public string price
        {
            get { return _price; }
            set
            {
                _price = value;
                OnPropertyChanged("price");
            }
        }
        /// <summary>
        /// 月折后单价
        /// </summary>
        public string monthPrice { get; set; }

        /// <summary>
        /// 下折价信息
        /// </summary>
        public string PriceTipMessage { get; set; }

        /// <summary>
        /// 折扣力度
        /// </summary>
        public int reducedRate { get; set; }

        /// <summary>
        /// 单价/月
        /// </summary>
        private double _unitPriceOfMonth;

        /// <summary>
        /// 单价/月
        /// </summary>
        public double unitPriceOfMonth
        {
            get { return _unitPriceOfMonth; }
            set 
            {
                _unitPriceOfMonth = value;
                // Unlike the string prices, this monthly unit price is a double, so bindings can
                // format it numerically.
                OnPropertyChanged("unitPriceOfMonth");
            }
        }

        private int _indate;

        /// <summary>
        /// 下期Id
        /// </summary>
        public int indate
        {
            get { return _indate; }
            set 
            {
                _indate = value;
                OnPropertyChanged("indate");
            }
        }

        /// <summary>
        /// 是否最高
        /// </summary>
        private bool _IsHeight;

        /// <summary>
        /// 是否最高
        /// </summary>
        public bool IsHeight
        {
            get { return _IsHeight; }
            set
            {
                _IsHeight = value;
                // IsHeight and IsLowest are independent flags, and nothing here keeps both from
                // being true at once.
                OnPropertyChanged("IsHeight");
            }
        }

        /// <summary>
        /// 低价
        /// </summary>
        private bool _IsLowest;

        /// <summary>
        /// 低价
        /// </summary>
        public bool IsLowest
        {
            get { return _IsLowest; }
            set
            {
                _IsLowest = value;
                OnPropertyChanged("IsLowest");
            }
        }

        private double _Height;

        /// <summary>
        /// 高度
        /// </summary>
        public double Height
        {
            get { return _Height; }
            set
            {
                _Height = value;
                // Raised on every assignment, including the constructor's initial 70.
                OnPropertyChanged("Height");
            }
        }

        private double _Width;

        /// <summary>
        /// 宽度
        /// </summary>
        public double Width
        {
            get { return _Width; }
            set 
            {
                _Width = value;
                // No constructor value is set, so Width reads 0 until a caller assigns it.
                OnPropertyChanged("Width");
            }
        }
    }
}
