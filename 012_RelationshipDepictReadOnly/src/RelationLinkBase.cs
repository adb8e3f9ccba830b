/*
 * Base data for a relation line between nodes named by SourceId and TargetId, with a generated Id,
 * visibility, label text and stroke styling. Only IsShow and Content raise change notices; the
 * other properties are plain. GetData and CreateModel are virtual so subclasses can return their
 * own data and empty instance.
 */
using Miverio.IA.Infrastructure.Core;
using System;

namespace RelationshipDepict.ReadOnly
{
    public class RelationLinkBase : Telerik.Windows.Controls.ViewModelBase, ISysBaseModelSerialize
    {
        /// <summary>
        /// Each instance gets a new GUID string, so every instance starts with its own Id.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();

        public string SourceId { get; set; }

        public string TargetId { get; set; }


        /// <summary>
        /// 显示关系文件
        /// </summary>
        /// <returns></returns>
        private bool _IsShow { get; set; } = true;
        /// <summary>
        /// 显示关系文件
        /// </summary>
        /// <returns></returns>
        public bool IsShow 
        {
            get { return _IsShow; }
            set { _IsShow = value;OnPropertyChanged(() => IsShow); }
        }

        /// <summary>
        /// 关系文本
        /// </summary>
        /// <returns></returns>
        private string _content { get; set; } = null;
        /// <summary>
        /// 关系文本
        /// </summary>
        /// <returns></returns>
        public string Content 
        {
            get { return _content; }
            set { _content = value; OnPropertyChanged("Content"); }
        }

        public string CapDirection { get; set; } = "Right";

        public double StrokeThickness { get; set; } = 2;

        /// <summary>
        /// The color is parsed from the hex string on every construction; HStrokeColor wraps the
        /// same starting color in its own StyleColorModel.
        /// </summary>
        public System.Windows.Media.Color StrokeColor { get; set; } = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#c0504d");

        public StyleColorModel HStrokeColor { get; set; } = new StyleColorModel((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#c0504d"));

        /// <summary>
        /// 获取data
        /// </summary>
        /// <param name="ignoreOperationType">忽略操作类型，强制获取数据</param>
        /// <returns></returns>
        public virtual object GetData(bool ignoreOperationType)
        {
            // Returns this instance itself, ignoring the flag.
            return this;
        }

        public virtual ISysBaseModelSerialize CreateModel()
        {
            return new RelationLinkBase();
        }
    }
}
