/*
 * Holds which Dock side an image sits on and whether it is shown, as a bindable view model.
 * Setting the orientation fills the display label Name through GetName and raises notices for both
 * the orientation and DockName. CreateCommon folds several models into one that keeps their
 * orientation only when all of them agree.
 */
using Miverio.IA.Infrastructure.Core;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Linq;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 图片动态布局数据模型
    /// </summary>
    public class ImgDynamicLayoutModel : Telerik.Windows.Controls.ViewModelBase, ICopyModel
    {
        /// <summary>
        /// 图片的布局方式
        /// </summary>
        private Dock _ImgDockOrientation;
        public Dock ImgDockOrientation
        {
            get { return _ImgDockOrientation; }
            set
            {
                _ImgDockOrientation = value;
                // Name has no setter of its own and is filled only here, so a new instance reports
                // a null Name until the orientation is assigned.
                GetName(value);
                OnPropertyChanged("ImgDockOrientation");
                OnPropertyChanged("DockName");
            }
        }

        /// <summary>
        /// Maps each of the four Dock values to a fixed label in _Name; any other value leaves the
        /// previous label unchanged.
        /// </summary>
        private void GetName(Dock dock)
        {
            switch (dock)
            {
                case Dock.Left:
                    this._Name = "左侧";
                    break;
                case Dock.Top:
                    this._Name = "上侧";
                    break;
                case Dock.Right:
                    this._Name = "右侧";
                    break;
                case Dock.Bottom:
                    this._Name = "下侧";
                    break;
                default:
                    break;
            }
        }

        private bool _IsShowImage = true;

        /// <summary>
        /// 图片是否显示
        /// </summary>
        public bool IsShowImage
        {
            get { return _IsShowImage; }
            set { _IsShowImage = value; OnPropertyChanged("IsShowImage"); }
        }

        public string DockName
        {
            get { return _ImgDockOrientation.ToString(); }
        }

        private string _Name;

        public string Name
        {
            get { return _Name; }
        }

        public ICopyModel GetDeepCopyData()
        {
            return this.MemberwiseClone() as ImgDynamicLayoutModel;
        }

        public static ImgDynamicLayoutModel CreateCommon(IEnumerable<ImgDynamicLayoutModel> models)
        {
            ImgDynamicLayoutModel imgDynamicLayoutModel = new ImgDynamicLayoutModel();
            // Orientations Left, Left give one distinct value, so the orientation and the first
            // model's IsShowImage are copied; Left, Top or an empty sequence return a default
            // model.
            if (models.Select(T => T.ImgDockOrientation).Distinct().Count() == 1)
            {
                imgDynamicLayoutModel.ImgDockOrientation = models.First().ImgDockOrientation;
                imgDynamicLayoutModel.IsShowImage = models.First().IsShowImage;
                return imgDynamicLayoutModel;
            }
            return imgDynamicLayoutModel;
        }

        public void ChangeImportanceValue(Dictionary<string, dynamic> dic)
        {

        }
    }
}
