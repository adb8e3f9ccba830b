using System.Windows;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 连接器说明
    /// </summary>
    public class ConnectorDescription
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="name">连接器名字（top,right,bottom,left）</param>
        /// <param name="offset">连接器偏移量</param>
        /// <param name="canvasLeft">连接器控件绝对位置Left值</param>
        /// <param name="canvasTop">连接器控件绝对位置Top值</param>
        /// <param name="visibility">连接器可见性,如若不可见，不参与连接计算</param>
        public ConnectorDescription(string name, Point offset, double canvasLeft, double canvasTop, Visibility visibility)
        {
            // Values are stored as given with no checks. The name is meant to be one of top,
            // right, bottom or left. CanvasLeft and CanvasTop are absolute positions, while Offset
            // is kept separately.
            Name = name;
            Offset = offset;
            CanvasLeft = canvasLeft;
            CanvasTop = canvasTop;
            Visibility = visibility;
        }
        /// <summary>
        /// 名字
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 偏移量
        /// </summary>
        public Point Offset { get; set; }

        /// <summary>
        ///  连接器控件绝对位置Left值
        /// </summary>
        public double CanvasLeft { get; set; }

        /// <summary>
        /// 连接器控件绝对位置Top值
        /// </summary>
        public double CanvasTop { get; set; }

        /// <summary>
        /// 可见性
        /// </summary>
        public Visibility Visibility { get; set; }
    }
}
