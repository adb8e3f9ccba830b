/*
 * Template picker: lists system templates followed by custom ones, each folder read by
 * LoadTemplates. On confirm it creates a new chart from the chosen template in a fresh editable
 * tab. The view and view model are built before the chart is created so the new tab can be
 * published with its content. The tab is announced only when creation was not refused.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Security;
using Newtonsoft.Json;
using RelationshipDepict.ReadOnly;
using RelationshipDepict.ThinkingMap;

namespace RelationshipDepict.View
{
    /// <summary>
    /// 模板中心：系统模板（程序目录 Template）与自定义模板（用户目录），选一个新建目标愿景
    /// </summary>
    [RegisterViewModelUrl(typeof(TemplateCenterView))]
    public class TemplateCenterViewModel : HViewModelBase
    {
        private TemplateModel _SelectedTemplate;

        public TemplateCenterViewModel()
        {
            Name = "模板中心";
            Width = 640;
            Height = 480;
            // System entries come first in the list, and each group is ordered newest first.
            Templates = new ObservableCollection<TemplateModel>(
                LoadTemplates(FileAndFolderConstants.LocalApplicationSystemTemplatePath, true)
                .Concat(LoadTemplates(FileAndFolderConstants.LocalApplicationCustomTemplatePath, false)));
            ConfirmCommand = new HCommand(ConfirmCommandExecute);
            CancelCommand = new HCommand(o => Windowbase.Close());
        }

        public ObservableCollection<TemplateModel> Templates { get; }

        public TemplateModel SelectedTemplate
        {
            get { return _SelectedTemplate; }
            set { _SelectedTemplate = value; OnPropertyChanged(nameof(SelectedTemplate)); }
        }

        public HCommand ConfirmCommand { get; set; }

        public HCommand CancelCommand { get; set; }

        /// <summary>
        /// 文件夹中的模板（解密后的 JSON），IsSystem 与文件夹相符的才算，新的在前；读不出的跳过
        /// </summary>
        internal static List<TemplateModel> LoadTemplates(string folder, bool isSystem)
        {
            var list = new List<TemplateModel>();
            if (!Directory.Exists(folder))
            {
                return list;
            }
            // Files are matched by the template suffix, and each is decrypted and then parsed as
            // JSON.
            foreach (var file in Directory.GetFiles(folder, "*" + FileAndFolderConstants.TemplateFileSuffix))
            {
                try
                {
                    var model = JsonConvert.DeserializeObject<TemplateModel>(DESCode.DecryptDES(File.ReadAllText(file)));
                    // A file whose IsSystem flag disagrees with its folder is dropped, so a custom
                    // template copied into the system folder is not listed.
                    if (model != null && model.IsSystem == isSystem)
                    {
                        list.Add(model);
                    }
                }
                catch (System.Exception ex)
                {
                    // An unreadable or undecryptable file is logged and skipped rather than
                    // failing the whole list.
                    ExceptionHelper.CatchAndLog(ex);
                }
            }
            return list.OrderByDescending(t => t.CreateTime).ToList();
        }

        private void ConfirmCommandExecute(object obj)
        {
            // A template passed as the command parameter takes precedence over the list selection.
            var template = (obj as TemplateModel) ?? SelectedTemplate;
            if (template == null)
            {
                return;
            }
            var viewModel = new DiagramMainViewModel();
            var view = new DiagramMainView { DataContext = viewModel };
            // Empty diagram data becomes null, giving a blank chart; otherwise the data is
            // converted before use.
            string id = viewModel.AddDiagramFromData(template.Name, string.IsNullOrEmpty(template.DiagramData) ? null : template.DiagramData.GetTemplateDateStr());
            Windowbase.Close();
            if (id != null)
            {
                MessageEventBus.Instance.Publish(MessageTokens.NewTabItem, null, new MessageEventArgs { Argument = new NewTabItemArg { Header = template.Name, Id = id, Content = view } });
            }
        }
    }
}
