/*
 * Wraps a dragged object and its DragFormat as the only entry of a WPF DataObject, keyed by this
 * class's full name, so drop handlers can tell the program's own drags from any other. Create
 * packs the payload when a drag starts; GetData and GetValue unpack it and return null when that
 * entry is absent or holds another type.
 */
using System.Windows;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 拖放数据：拖动的对象及其格式（节点、人员、图标……）
    /// </summary>
    public class DropData
    {
        /// <summary>
        /// Key of the single data entry; it matches only payloads that Create built from this type.
        /// </summary>
        private static readonly string DataFormat = typeof(DropData).FullName;

        public DropData(object value, DragFormat format)
        {
            Value = value;
            Format = format;
        }

        public object Value { get; private set; }

        public DragFormat Format { get; private set; }

        /// <summary>
        /// 开始拖动时放入的数据
        /// </summary>
        public static DataObject Create(object value, DragFormat format)
        {
            return new DataObject(DataFormat, new DropData(value, format));
        }

        /// <summary>
        /// 取出拖放数据；不是本程序的拖放时为 null
        /// </summary>
        public static DropData GetData(IDataObject data)
        {
            if (data == null || !data.GetDataPresent(DataFormat))
            {
                return null;
            }
            return data.GetData(DataFormat) as DropData;
        }

        /// <summary>
        /// 取出拖动的对象
        /// </summary>
        public static object GetValue(IDataObject data)
        {
            return GetData(data)?.Value;
        }
    }
}
