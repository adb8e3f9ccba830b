/*
 * Defines a bindable entry for one node property shown on a diagram, with its display name, sort
 * order, checked state and text and color styling, plus a plain string-based style record. The
 * Set-prefixed color properties write the backing fields and notify both their own name and the
 * matching read-only mirror. The first CreateCommon merges several item lists into one list, one
 * item per Key, keeping a value only where every item with that Key agrees; the second copies a
 * list item by item through GetDeepCopyData, which makes memberwise copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Telerik.Windows.Controls;
using Miverio.IA.Infrastructure.Core;
using System.Windows.Media;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 自定义展示项
    /// </summary>
    public class CustomDisplayItem : ViewModelBase, ICopyModel
    {
        /// <summary>
        ///  显示名称Key，code包，等同于PropertyName
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        ///  节点属性名称
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// 显示名称,属性名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///排序码
        /// </summary>
        public int Sort { get; set; }

        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool IsChecked
        {
            get => _IsChecked;
            set
            {
                _IsChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        #region 节点背景色相关
        /// <summary>
        /// 只读值
        /// </summary>
        public Color CustomBackground
        {
            get => _CustomBackground;
        }

        /// <summary>
        /// 自定义节点背景色
        /// </summary>
        public Color SetCustomBackground
        {
            set
            {
                _CustomBackground = value;
                // Both names are raised because the read-only CustomBackground mirror reads the
                // same field and has no setter to raise its own notice.
                OnPropertyChanged(nameof(SetCustomBackground));
                OnPropertyChanged(nameof(CustomBackground));
            }
            get => _CustomBackground;
        }

        /// <summary>
        /// 只读值
        /// </summary>
        public Color CustomForeground
        {
            get => _CustomForeground;
        }

        /// <summary>
        /// 自定义节点字体色
        /// </summary>
        public Color SetCustomForeground
        {
            set
            {
                _CustomForeground = value;
                // As with the background, the read-only CustomForeground mirror is notified here
                // because it cannot notify itself.
                OnPropertyChanged(nameof(SetCustomForeground));
                OnPropertyChanged(nameof(CustomForeground));
            }
            get => _CustomForeground;
        }

        /// <summary>
        /// 自定义节点字体
        /// </summary>
        public string CustomFontFamily
        {
            set
            {
                // Null and empty input both fall back to the same default font name that
                // initializes the field, so the getter never returns null or empty text.
                if (value == null)
                {
                    _CustomFontFamily = "微软雅黑";
                }
                else if (string.IsNullOrEmpty(value))
                {
                    _CustomFontFamily = "微软雅黑";
                }
                else
                {
                    _CustomFontFamily = value;
                }
                OnPropertyChanged(nameof(CustomFontFamily));
            }
            get => _CustomFontFamily;
        }

        /// <summary>
        /// 自定义节点字体形式
        /// </summary>
        public string CustomFontStyle
        {
            set
            {
                // Null or empty falls back to "Normal", matching the field's initial value.
                if (string.IsNullOrEmpty(value))
                {
                    _CustomFontStyle = "Normal";
                }
                else
                {
                    _CustomFontStyle = value;
                }
                OnPropertyChanged(nameof(CustomFontStyle));
            }
            get => _CustomFontStyle;
        }

        /// <summary>
        /// 自定义节点文字装饰
        /// </summary>
        public bool CustomTextDecoration
        {
            set
            {
                _CustomTextDecoration = value;
                OnPropertyChanged(nameof(CustomTextDecoration));
            }
            get => _CustomTextDecoration;
        }

        /// <summary>
        /// 自定义节点文字位置
        /// </summary>
        public HorizontalAlignment CustomTextHorizontalAlignment
        {
            set
            {
                _CustomTextHorizontalAlignment = value;
                OnPropertyChanged(nameof(CustomTextHorizontalAlignment));
            }
            get => _CustomTextHorizontalAlignment;
        }

        /// <summary>
        /// 自定义节点字体大小
        /// </summary>
        public int CustomFontSize
        {
            set
            {
                _CustomFontSize = value;
                OnPropertyChanged(nameof(CustomFontSize));
            }
            get => _CustomFontSize;
        }

        /// <summary>
        /// 自定义节点字体的字重
        /// </summary>
        public string CustomFontWeight
        {
            set
            {
                _CustomFontWeight = value;
                OnPropertyChanged(nameof(CustomFontWeight));
            }
            get => _CustomFontWeight;
        }

        #endregion

        /// <summary>
        /// Initial values: background is default(Color), foreground black, font size 0, weight null
        /// and alignment Left; CreateCommon leaves these in place when grouped items disagree.
        /// </summary>
        private bool _IsChecked;
        private Color _CustomBackground;
        private Color _CustomForeground = Colors.Black;
        private string _CustomFontFamily = "微软雅黑";
        private string _CustomFontStyle = "Normal";
        private bool _CustomTextDecoration;
        public HorizontalAlignment _CustomTextHorizontalAlignment;
        private int _CustomFontSize;
        private string _CustomFontWeight;

        /// <summary>
        /// 取集合交集剔除公共不能决定的初始化数据
        /// </summary>
        /// <param name="aggregation">aggregation.FirstOrDefault()为公共必须初始化的数值在数据源的位置</param>
        /// <returns></returns>
        public static List<CustomDisplayItem> CreateCommon(IEnumerable<IEnumerable<CustomDisplayItem>> aggregation)
        {
            List<CustomDisplayItem> items = new List<CustomDisplayItem>();
            // Groups items by Key in first-seen order in a list of tuples searched linearly, so
            // each lookup scans every group found so far.
            List<Tuple<string, List<CustomDisplayItem>>> _item = new List<Tuple<string, List<CustomDisplayItem>>>();
            foreach (var Ager in aggregation)
            {
                foreach (var item in Ager)
                {
                    // Keys compare with string ==, so items with a null Key all fall into one
                    // group.
                    var it = _item.FirstOrDefault(t => t.Item1 == item.Key);
                    if (it != null)
                    {
                        it.Item2.Add(item);
                    }
                    else
                    {
                        // A Key seen in any input list gets a group, so the result holds the union
                        // of keys, not only those present in every list.
                        _item.Add(new Tuple<string, List<CustomDisplayItem>>(item.Key, new List<CustomDisplayItem>() { item }));
                    }
                }
            }
            foreach (var item in _item)
            {
                // Each merged item starts from a fresh instance, so any property skipped below
                // keeps its field default.
                CustomDisplayItem data = new CustomDisplayItem();
                if (item.Item2.Count() == 0)
                {
                    return null;
                }
                data.Key = item.Item1;
                // A property is copied from the first item only when all items in the group share
                // one value; font sizes 12 and 14 for the same Key leave the merged size at 0,
                // while a Key found once copies all its values.
                if (item.Item2.Select(T => T.PropertyName).Distinct().Count() == 1)
                {
                    data.PropertyName = item.Item2.First().PropertyName;
                }
                if (item.Item2.Select(T => T.Name).Distinct().Count() == 1)
                {
                    data.Name = item.Item2.First().Name;
                }
                if (item.Item2.Select(T => T.Sort).Distinct().Count() == 1)
                {
                    data.Sort = item.Item2.First().Sort;
                }
                if (item.Item2.Select(T => T.IsChecked).Distinct().Count() == 1)
                {
                    data.IsChecked = item.Item2.First().IsChecked;
                }
                // Colors compare by value, so two items with equal channel values count as
                // agreeing.
                if (item.Item2.Select(T => T.SetCustomBackground).Distinct().Count() == 1)
                {
                    data.SetCustomBackground = item.Item2.First().SetCustomBackground;
                }
                if (item.Item2.Select(T => T.SetCustomForeground).Distinct().Count() == 1)
                {
                    data.SetCustomForeground = item.Item2.First().SetCustomForeground;
                }
                // Font family and style are compared after their setters applied defaults, so an
                // item set to empty text matches one set to the default name.
                if (item.Item2.Select(T => T.CustomFontFamily).Distinct().Count() == 1)
                {
                    data.CustomFontFamily = item.Item2.First().CustomFontFamily;
                }
                if (item.Item2.Select(T => T.CustomFontStyle).Distinct().Count() == 1)
                {
                    data.CustomFontStyle = item.Item2.First().CustomFontStyle;
                }
                // Decoration is copied only when every item has it on; when all are off the merged
                // value stays false anyway, so the outcome matches the agreement test used for the
                // other properties.
                if (item.Item2.All(T => T.CustomTextDecoration))
                {
                    data.CustomTextDecoration = item.Item2.First().CustomTextDecoration;
                }
                if (item.Item2.Select(T => T.CustomTextHorizontalAlignment).Distinct().Count() == 1)
                {
                    data.CustomTextHorizontalAlignment = item.Item2.First().CustomTextHorizontalAlignment;
                }
                if (item.Item2.Select(T => T.CustomFontSize).Distinct().Count() == 1)
                {
                    data.CustomFontSize = item.Item2.First().CustomFontSize;
                }
                if (item.Item2.Select(T => T.CustomFontWeight).Distinct().Count() == 1)
                {
                    data.CustomFontWeight = item.Item2.First().CustomFontWeight;
                }
                // Merged items are added in group order, which is the order keys were first met
                // across the lists.
                items.Add(data);
            }
            return items;
        }
        /// <summary>
        /// 数据深复制
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static List<CustomDisplayItem> CreateCommon(IEnumerable<CustomDisplayItem> items)
        {
            List<CustomDisplayItem> _items = new List<CustomDisplayItem>();
            foreach (var item in items)
            {             
                // Each copy is a memberwise clone whose own fields are values or strings, so
                // setting them on a copy leaves the source item unchanged; a null element throws
                // here.
                var data = item.GetDeepCopyData() as CustomDisplayItem;
                _items.Add(data);
            }
            return _items;
        }

        public void ChangeImportanceValue(Dictionary<string, dynamic> dic)
        {
        }

        public ICopyModel GetDeepCopyData()
        {
            // Returns a new CustomDisplayItem with the same field values, which is why the cast
            // back to CustomDisplayItem in CreateCommon succeeds.
            return this.MemberwiseClone() as ICopyModel;
        }
    }

    /// <summary>
    /// 自定义展示到拓扑图属性
    /// </summary>
    public class CustomDisplayStyle
    {
        /// <summary>
        /// 节点的自定义背景色，用8位十六进制颜色代码表示， 例如FFFF0000表示红色
        /// </summary>
        public string CustomBackground { get; set; }

        /// <summary>
        /// 节点的自定义字体色，用8位十六进制颜色代码表示， 例如FFFF0000表示红色
        /// </summary>
        public string CustomForeground { get; set; }

        /// <summary>
        /// 节点的自定义文字字体
        /// </summary>
        public string CustomFont { get; set; }

        /// <summary>
        /// 节点的自定义文字字号
        /// </summary>
        public int CustomFontSize { get; set; }

        /// <summary>
        /// 节点的自定义文字字重
        /// </summary>
        public string CustomFontWeight { get; set; }
    }
 }
