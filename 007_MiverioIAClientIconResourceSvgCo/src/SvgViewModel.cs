/*
 * One icon row: the resource key with a presenter that renders its template, plus the derived
 * "_Panel" key and the panel rebuilt from cached bytes. Each setter raises a change notification
 * by name, so bound views refresh when SvgManagerViewModel or SvgConverterManager reassigns a
 * value.
 */
using System.Windows;
using System.Windows.Controls;
using Miverio.IA.Client.Common;

namespace Miverio.IA.Client.IconResource.SvgConverters
{
    public class SvgViewModel : ViewModelBase
    {
        private string _SvgOldKey;
        private string _SvgNewKey;
        public string SvgOldKey
        {
            get
            {
                return _SvgOldKey;
            }
            set
            {
                _SvgOldKey = value;
                OnPropertyChanged("SvgOldKey");
            }
        }
        public string SvgNewKey
        {
            get
            {
                return _SvgNewKey;
            }
            set
            {
                _SvgNewKey = value;
                OnPropertyChanged("SvgNewKey");
            }
        }
        private SVGContentPresenter _SvgOldData;
        public SVGContentPresenter SvgOldData
        {
            get
            {
                return _SvgOldData;
            }
            set
            {
                _SvgOldData = value;
                OnPropertyChanged("SvgOldData");
            }
        }
        /// <summary>
        /// Null when no cached bytes exist for SvgNewKey, or after the row is deleted.
        /// </summary>
        private SVGIconPanel _SVGNewPanel;
        public SVGIconPanel SVGNewPanel
        {
            get
            {
                return _SVGNewPanel;
            }
            set
            {
                _SVGNewPanel = value;
                OnPropertyChanged("SVGNewPanel");
            }
        }
    }
}
