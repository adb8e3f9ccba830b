/*
 * Code-behind of the widgets panel. On Loaded it fills the flag icon list from the JSON cached
 * under FlagIcons and builds TemplateList from encrypted template files in the system and custom
 * template folders. It stays subscribed to RefreshTemplateListEvent while loaded, so template
 * changes reload the list, and it unsubscribes on Unloaded. The apply, delete, rename and
 * flag-icon actions are exposed as command dependency properties set from outside, and the
 * context-menu handlers only forward the clicked TemplateModel to them.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Security;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// WidgetsView.xaml 的交互逻辑
    /// </summary>
    public partial class R_WidgetsView : UserControl
    {
        #region 构造函数
        public R_WidgetsView()
        {
            InitializeComponent();
            // The subscription lives between Loaded and Unloaded, so a view that is unloaded and
            // loaded again holds one subscription at a time.
            this.Loaded += WidgetsView_Loaded;
            this.Unloaded += WidgetsView_Unloaded;
        }
        /// <summary>
        /// A missing FlagIcons cache entry falls back to an empty JSON array, so the icon list is
        /// empty rather than null.
        /// </summary>
        private void WidgetsView_Loaded(object sender, RoutedEventArgs e)
        {
            // 图标取自启动时缓存的 FlagIcons（IconResourceController.FlagIconInit）
            lboIcons.ItemsSource = JsonConvert.DeserializeObject<List<IconModel>>(Miverio.IA.Infrastructure.Core.Cache.DataCache.Get<string>("FlagIcons") ?? "[]");
            LoadTemplate();
            //自定义类别list在增删改后，刷新一下
            MessageEventBus.Instance.Subscribe(MessageTokens.RefreshTemplateListEvent, RefreshTemplateList);
        }
        private void WidgetsView_Unloaded(object sender, RoutedEventArgs e)
        {
            MessageEventBus.Instance.UnSubscribe(MessageTokens.RefreshTemplateListEvent, RefreshTemplateList);
        }
        /// <summary>
        /// 通知刷新数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void RefreshTemplateList(object sender, MessageEventArgs args)
        {
            LoadTemplate();
        }

        #endregion

        #region 依赖属性
        /// <summary>
        /// The command properties below are set from outside this class; the view itself only reads
        /// them.
        /// </summary>
        public ICommand FlagIconCheckCommand
        {
            get { return (ICommand)GetValue(FlagIconCheckCommandProperty); }
            set { SetValue(FlagIconCheckCommandProperty, value); }
        }


        public static readonly DependencyProperty FlagIconCheckCommandProperty =
            DependencyProperty.Register("FlagIconCheckCommand", typeof(ICommand), typeof(R_WidgetsView), new PropertyMetadata(default(ICommand)));

        public ICommand TemplateApplyCommand
        {
            get { return (ICommand)GetValue(TemplateApplyCommandProperty); }
            set { SetValue(TemplateApplyCommandProperty, value); }
        }

        // Using a DependencyProperty as the backing store for TemplateApplyCommand.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TemplateApplyCommandProperty =
            DependencyProperty.Register("TemplateApplyCommand", typeof(ICommand), typeof(R_WidgetsView), new PropertyMetadata(default(ICommand)));


        public ICommand TemplateDeleteCommand
        {
            get { return (ICommand)GetValue(TemplateDeleteCommandProperty); }
            set { SetValue(TemplateDeleteCommandProperty, value); }
        }

        // Using a DependencyProperty as the backing store for TemplateDeleteCommand.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TemplateDeleteCommandProperty =
            DependencyProperty.Register("TemplateDeleteCommand", typeof(ICommand), typeof(R_WidgetsView), new PropertyMetadata(default(ICommand)));

        public ICommand TemplateRenameCommand
        {
            get { return (ICommand)GetValue(TemplateRenameCommandProperty); }
            set { SetValue(TemplateRenameCommandProperty, value); }
        }

        // Using a DependencyProperty as the backing store for TemplateRenameCommand.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TemplateRenameCommandProperty =
            DependencyProperty.Register("TemplateRenameCommand", typeof(ICommand), typeof(R_WidgetsView), new PropertyMetadata(default(ICommand)));


        /// <summary>
        /// LoadTemplate replaces this collection as a whole rather than editing it in place.
        /// </summary>
        public ObservableCollection<TemplateModel> TemplateList
        {
            get { return (ObservableCollection<TemplateModel>)GetValue(TemplateListProperty); }
            set { SetValue(TemplateListProperty, value); }
        }

        // Using a DependencyProperty as the backing store for TemplatList.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TemplateListProperty =
            DependencyProperty.Register("TemplateList", typeof(ObservableCollection<TemplateModel>), typeof(R_WidgetsView), new PropertyMetadata(new ObservableCollection<TemplateModel>()));

        #endregion

        #region 加载模板
        public void LoadTemplate()
        {
            // System templates are added before custom ones and each part is sorted on its own, so
            // the list shows system templates newest first, then custom templates newest first.
            var list = new List<TemplateModel>();
            // Any exception while loading leaves TemplateList as it was, and nothing is reported.
            try
            {

                //系统模板
                list.AddRange(LoadTemplate(FileAndFolderConstants.LocalApplicationSystemTemplatePath, true));
                //自定义模板
                list.AddRange(LoadTemplate(FileAndFolderConstants.LocalApplicationCustomTemplatePath, false));
                // A dependency property must be set on the UI thread, so the assignment goes
                // through the application dispatcher, and Invoke waits for it to finish.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    TemplateList = new ObservableCollection<TemplateModel>(list);
                });
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Reads every file with the template suffix in Dic; a missing folder gives an empty list.
        /// </summary>
        private List<TemplateModel> LoadTemplate(string Dic, bool IsSystem)
        {
            var list = new List<TemplateModel>();
            var fileDir = new DirectoryInfo(Dic);
            if (fileDir.Exists)
            {
                foreach (var item in fileDir.GetFiles("*" + FileAndFolderConstants.TemplateFileSuffix))
                {
                    try
                    {
                        // Each file is DES-decrypted before JSON parsing. A file that fails to
                        // read, decrypt or parse is skipped, and only templates whose IsSystem
                        // matches the folder's flag are kept.
                        var model = JsonConvert.DeserializeObject<TemplateModel>(DESCode.DecryptDES(File.ReadAllText(item.FullName)));
                        if (model.IsSystem == IsSystem)
                        {
                            list.Add(model);
                        }
                    }
                    catch
                    {
                    }
                }
                // Newest CreateTime comes first.
                list = list.OrderByDescending(x => x.CreateTime).ToList();
            }
            return list;
        }
        /// <summary>
        /// 删除模板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TemplateDelete_Click(object sender, RoutedEventArgs e)
        {
            // Acts only when the sender is a MenuItem whose Tag holds a TemplateModel, and then
            // passes that model to TemplateDeleteCommand.
            var temp = sender as MenuItem;
            if (temp is null)
            {
                return;
            }
            var templateModel = (temp?.Tag) as TemplateModel;
            if (templateModel is null)
            {
                return;
            }

            TemplateDeleteCommand.Execute(templateModel);
        }
        /// <summary>
        /// 重命名
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TemplateRename_Click(object sender, RoutedEventArgs e)
        {
            // Same checks as the delete handler, forwarding the model to TemplateRenameCommand.
            var temp = sender as MenuItem;
            if (temp is null)
            {
                return;
            }
            var templateModel = (temp?.Tag) as TemplateModel;
            if (templateModel is null)
            {
                return;
            }

            TemplateRenameCommand.Execute(templateModel);
        }

        #endregion
        /// <summary>
        /// 解决滚动列表滚动不恢复问题
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A copy of the wheel event with the same device, timestamp and delta is raised on
            // lboTemplate, so that list scrolls when the wheel turns over the list that raised the
            // event. The original event is not marked handled.
            MouseWheelEventArgs wheelEvent = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            wheelEvent.RoutedEvent = MouseWheelEvent;
            wheelEvent.Source = sender;
            this.lboTemplate.RaiseEvent(wheelEvent);
        }
    }
}
