/*
 * Backs the icon conversion view. On construction it loads the icon dictionary and the cached XAML
 * on a background task, then builds one SvgViewModel per string-keyed DataTemplate found in the
 * dictionaries nested inside SystemContext.IconResource. Each row pairs the live template with the
 * cached panel under its "_Panel" key, if any. Commands delete, rebuild one or all panels, and
 * save the cache, all through one SvgConverterManager whose cache they share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Miverio.IA.Client.Common;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Miverio.IA.Client.IconResource.SvgConverters
{
    public class SvgManagerViewModel : ViewModelBase
    {
        private ObservableCollection<SvgViewModel> _SvgViewModels;
        public SvgManagerViewModel()
        {
            SVGDeleteCommand = new HCommand(SVGDeleteCommandExecute);
            SaveCommand = new HCommand(SaveCommandExecute);
            CreateAllSvgPanelCommand = new HCommand(CreateAllSvgPanelCommandExecute);
            CreateOneSvgPanelCommand = new HCommand(CreateOneSvgPanelCommandExecute);
            // The commands exist before Init starts, and SvgViewModels stays null until the
            // background load has finished.
            Init();
        }


        public ObservableCollection<SvgViewModel> SvgViewModels
        {
            get
            {
                return _SvgViewModels;
            }
            set
            {
                _SvgViewModels = value;
                this.OnPropertyChanged("SvgViewModels");
            }
        }

        SvgConverterManager manager = new SvgConverterManager();
        private void Init()
        {
            // Cache loading runs off the UI thread; the resource merge and GetAllData marshal the
            // UI work back through the dispatcher.
            Task.Factory.StartNew(() =>
            {
                // Invoke blocks the task until the dictionary is merged, so GetAllData sees it.
                SystemContext.MainWindow.Dispatcher.Invoke(() => manager.ResourceInit());
                // Runs on the background thread and replaces the cache dictionary before any row
                // looks up its panel.
                manager.GetAllPanel();
                GetAllData();
            }).ContinueWith(t => SystemContext.MainWindow.Dispatcher.BeginInvoke(new Action(() => { throw t.Exception; })),
                TaskContinuationOptions.OnlyOnFaulted);
        }
        private void GetAllData()
        {
            SystemContext.MainWindow.Dispatcher.Invoke(() =>
            {
                List<SvgViewModel> svgViewModels = new List<SvgViewModel>();
                // Only dictionaries nested one level inside a merged dictionary are scanned; keys
                // placed directly in a merged dictionary are not visited.
                foreach (var subResource in SystemContext.IconResource.MergedDictionaries)
                {
                    foreach (var Resource in subResource.MergedDictionaries)
                    {
                        foreach (var key in Resource.Keys)
                        {
                            if (key is string s)
                            {
                                // Non-string keys and values that are not DataTemplates are
                                // skipped; the value is resolved through IconResource's normal
                                // lookup.
                                if (SystemContext.IconResource[key] is DataTemplate dt)
                                {
                                    SvgViewModel model = new SvgViewModel
                                    {
                                        SvgOldKey = s,
                                        SvgOldData = new SVGContentPresenter
                                        {
                                            Content = s,
                                            ContentTemplate = dt
                                        },
                                        SvgNewKey = manager.GetNewKey(s),
                                        SVGNewPanel = manager.GetIconPanel(manager.GetNewKey(s))
                                    };
                                    svgViewModels.Add(model);
                                }
                            }
                        }
                    }
                }
                // Replacing the whole collection raises a single change notification for
                // SvgViewModels.
                SvgViewModels = new ObservableCollection<SvgViewModel>(svgViewModels);
            });
        }

        public ICommand SVGDeleteCommand { get; set; }
        private void SVGDeleteCommandExecute(object obj)
        {
            // The command parameter is expected to be the row itself; any other value leaves model
            // null.
            SvgViewModel model = obj as SvgViewModel;
            model.SVGNewPanel = null;
            // Only the in-memory entry is removed; a file changes only on a later Save.
            manager.DeleteXamlPanel(model.SvgNewKey);
        }

        public ICommand CreateOneSvgPanelCommand { get; set; }
        private void CreateOneSvgPanelCommandExecute(object obj)
        {
            SvgViewModel model = obj as SvgViewModel;
            manager.ReBuildSVGPanel(model);
            // Replaces the panel that ReBuildSVGPanel just set with another parse of the same
            // bytes.
            model.SVGNewPanel = manager.GetIconPanel(model.SvgNewKey);
        }

        public ICommand CreateAllSvgPanelCommand { get; set; }
        private void CreateAllSvgPanelCommandExecute(object obj)
        {
            // Works on a snapshot list; GetAllData then replaces every row with a new SvgViewModel
            // instance.
            manager.ReBuildAllSVGPanel(SvgViewModels.ToList());
            GetAllData();
        }

        public ICommand SaveCommand { get; set; }
        private void SaveCommandExecute(object obj)
        {
            manager.SavePanel();
        }
    }
}
