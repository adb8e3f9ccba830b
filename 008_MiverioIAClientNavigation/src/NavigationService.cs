/*
 * Keeps static registries that map lowercased names to view-model types, and from them builds a
 * tree of open page and window view models plus a table of launched external processes.
 * RegisterNavigation fills the registries. A NavigationService instance is then bound to a current
 * model, either through SetModel for the root or through the key constructor. Navigate puts a new
 * model into one of that model's named frames, and OpenWindow shows it in a new Window. Each
 * placed model gets a Node in _BaseNodes, linked to its parent's node, and replacing a frame's
 * page or closing a window walks that subtree to dispose models.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.LogService.LogLocal;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// 负责基于Uri的跳转
    /// </summary>
    public class NavigationService
    {
        /// <summary>
        /// The model this instance navigates from, which becomes the parent of every model Navigate
        /// or OpenWindow creates. It stays null after the private constructor, or when the key
        /// constructor finds no match.
        /// </summary>
        HViewModelBase _Model;
        /// <summary>
        /// Optional menu source set by SetNavigater; Navigate records each page it places into it.
        /// </summary>
        VtaNavigaterSource _NavigaterSource;
        /// <summary>
        /// Invoked after Navigate or OpenWindow has logged a caught exception.
        /// </summary>
        Action ErrorCallBackAction;
        /// <summary>
        /// 导航菜单项
        /// </summary>
        public static VtaNavigaterSource NavigaterSource = new VtaNavigaterSource();

        /// <summary>
        /// 导航菜单的树型目录
        /// </summary>
        static MLTree<NavigaterButtonModel> _NavigateTree = new MLTree<NavigaterButtonModel>();
        /// <summary>
        /// Uri链接与ViewModel类型的映射表
        /// </summary>
        static Dictionary<string, Type> _BaseModelTypes = new Dictionary<string, Type>();
        /// <summary>
        /// 外部程序链接与ViewModel类型的映射表
        /// </summary>
        static Dictionary<string, Type> _OutAppModelTypes = new Dictionary<string, Type>();
        /// <summary>
        /// 已打开的ViewModel对象
        /// </summary>
        static List<HViewModelBase> _BaseModels = new List<HViewModelBase>();
        /// <summary>
        /// 基类的线状关系图
        /// </summary>
        static List<Node> _BaseNodes = new List<Node>();
        /// <summary>
        /// 已打开的外部程序
        /// </summary>
        static Dictionary<Uri, Process> _OutAppList = new Dictionary<Uri, Process>();
        /// <summary>
        /// 已打开的外部程序信息
        /// </summary>
        static Dictionary<Uri, Tuple<string, string, OutAppModelBase>> _OutAppInfoList = new Dictionary<Uri, Tuple<string, string, OutAppModelBase>>();

        /// <summary>
        /// Guards only AddPageNode and AddWindowNode; the other code that reads or writes
        /// _BaseNodes and _BaseModels takes no lock.
        /// </summary>
        static object LockObj = new object();

        /// <summary>
        /// 注册导航已关闭通知事件
        /// </summary>
        public static event Action<string, string> CloseOutAppEventHandle;
        /// <summary>
        /// 注册一个Uri链接与一个ViewModel类型
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        static object _m = new object();
        /// <summary>
        /// Keys are lowercased, so lookups ignore case. Registering a name again replaces its type,
        /// so the last registration wins.
        /// </summary>
        public static void RegisterModel(string name, Type type)
        {
            lock (_m)
            {
                name = $"{name.ToLower()}".ToLower();
                if (!_BaseModelTypes.ContainsKey(name))
                {
                    _BaseModelTypes.Add(name, type);
                }
                else
                {
                    _BaseModelTypes[name] = type;
                }
            }
        }
        /// <summary>
        /// Register an outside app model和RegisterModel类似
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        static object _o = new object();
        public static void RegisterOutAppModel(string name, Type type)
        {
            lock (_o)
            {
                name = $"vta://{name.ToLower()}".ToLower();
                if (!_OutAppModelTypes.ContainsKey(name))
                {
                    _OutAppModelTypes.Add(name, type);
                }
                else
                {
                    _OutAppModelTypes[name] = type;
                }
            }
        }
        /// <summary>
        /// Maps a lowercased name to a view type for models registered as static; GetModelHost and
        /// GetStaticViewModelType read it.
        /// </summary>
        static Dictionary<string, Type> staticModelTypes = new Dictionary<string, Type>();
        /// <summary>
        /// Shares the _o lock with RegisterOutAppModel; a repeated name overwrites the earlier view
        /// type.
        /// </summary>
        public static void RegisterStaticModel(string name, Type viewType)
        {
            lock (_o)
            {
                name = $"{name.ToLower()}".ToLower();
                if (!staticModelTypes.ContainsKey(name))
                {
                    staticModelTypes.Add(name, viewType);
                }
                else
                {
                    staticModelTypes[name] = viewType;
                }
            }
        }
        public Uri GetModelHost(string name)
        {
            string uri = $"vta://{name.ToLower()}";
            Type _viewType;
            if (staticModelTypes.TryGetValue(name.ToLower(), out _viewType))
            {
                uri = $"vta://{RegisterViewModelUrlAttribute.StaticScheme}/{name.ToLower()}";
            }
            return new Uri(uri);
        }
        /// <summary>
        /// 获取要打开VM对应所有的View集合
        /// </summary>
        /// <param name="name">VM名称</param>
        /// <returns></returns>
        public Type GetStaticViewModelType(string name)
        {
            Type _viewType;
            // Returns null for a name not registered as static; like RegisterStaticModel, the
            // lookup lowercases the name.
            if (staticModelTypes.TryGetValue(name.ToLower(), out _viewType))
            {
                return _viewType;
            }
            else { return null; }
        }
        /// <summary>
        /// 获取所有的外部程序
        /// </summary>
        public static List<Process> GetAllOutApp()
        {
            // ToList returns a new list, so callers can pass its items to CloseOutApp while that
            // method removes table entries.
            return _OutAppList.Values.ToList();
        }

        /// <summary>
        /// 关闭指定的外部程序
        /// </summary>
        /// <param name="apps"></param>
        public static void CloseOutApp(params Process[] apps)
        {
            // Iterates a snapshot of the keys because matching entries are removed inside the
            // loop.
            foreach (var key in _OutAppList.Keys.ToList())
            {
                if (apps.Contains(_OutAppList[key]))
                {
                    try
                    {
                        // Listeners receive the PipeName and token stored when the program was
                        // started, and they are called before the process is killed.
                        if (CloseOutAppEventHandle != null)
                        {
                            var v = _OutAppInfoList[key];
                            CloseOutAppEventHandle(v.Item1, v.Item2);
                        }

                        _OutAppList[key].Kill();
                    }
                    catch { }
                    // An exception from a listener or from Kill is swallowed, and both table
                    // entries are removed either way.
                    _OutAppList.Remove(key);
                    _OutAppInfoList.Remove(key);
                }
            }
        }
        /// <summary>
        /// 遍历ViewModel关系网，查找最近的且已经打开的上层Window对象
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static Window ParentOfWindow(HViewModelBase model)
        {
            // Walks up the Parent chain, starting with the model itself, and returns the first
            // Windowbase.Current it finds; it returns null when no model on the chain has one.
            // Navigate clears Current on page models, so pages are passed over and the walk stops
            // at the window that hosts them.
            if (model == null)
            {
                return null;
            }
            else if (model.Windowbase != null && model.Windowbase.Current != null)
            {
                return model.Windowbase.Current;
            }
            else
            {
                var _parent = model.Parent;
                if (_parent == null)
                {
                    return null;
                }
                else if (_parent.Windowbase != null && _parent.Windowbase.Current != null)
                {
                    return _parent.Windowbase.Current;
                }
                else { return ParentOfWindow(_parent); }
            }
        }
        /// <summary>
        /// 在顶层启动新的窗体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="uri"></param>
        /// <param name="OpenCallback"></param>
        /// <param name="isModal"></param>
        public static void OpenRootWindow<T>(Uri uri, Action<HViewModelBase> OpenCallback = null, bool isModal = false) where T : Window
        {
            // The private constructor leaves _Model null, so OpenWindow falls back to
            // Application.Current.MainWindow as the parent; the window is modeless unless isModal
            // is true.
            new NavigationService().OpenWindow<T>(uri, OpenCallback, null, false, isModal);
        }

        /// <summary>
        /// Binds to the open model whose Key equals modelkey; with no match, _Model stays null.
        /// </summary>
        public NavigationService(string modelkey)
        {
            HViewModelBase model = _BaseModels.FirstOrDefault(T => T.Key == modelkey);
            if (model != null)
            {
                _Model = model;
            }
        }
        /// <summary>
        /// These setters return this so they can be chained before Navigate or OpenWindow.
        /// </summary>
        public NavigationService SetNavigater(VtaNavigaterSource navigateSource)
        {
            _NavigaterSource = navigateSource;
            return this;
        }
        public void DisposeStationaryModel(HViewModelBase m)
        {
            StationaryModelManager.Clear(m);
        }
        public void DisposeStationaryModel(Type vm)
        {
            // Matches the exact runtime type, not subclasses, and clears only the first open model
            // of that type; nothing happens when none is open.
            HViewModelBase m = _BaseModels.Find(t => t.GetType() == vm);
            if (m != null)
            {
                StationaryModelManager.Clear(m);
            }
        }
        HCommand ConfirmCommand { get; set; }
        HCommand ClosedCommand { get; set; }
        /// <summary>
        /// OpenWindow copies this command only into a model whose existing Windowbase has no
        /// ConfirmCommand.
        /// </summary>
        public NavigationService SetConfirmCommand(Action<object> execute)
        {
            ConfirmCommand = new HCommand(execute);
            return this;
        }
        public NavigationService SetErrorCallBack(Action errorcallback)
        {
            ErrorCallBackAction = errorcallback;
            return this;
        }
        private NavigationService()
        {

        }
        #region Node
        /// <summary>
        /// Node结构
        /// </summary>
        private class Node
        {
            /// <summary>
            /// 唯一标识
            /// </summary>
            public string Key = Guid.NewGuid().ToString();
            /// <summary>
            /// 名称：来源方式
            /// </summary>
            public string Name = string.Empty;
            /// <summary>
            /// 当前模型
            /// </summary>
            public HViewModelBase Model { get; set; }
            /// <summary>
            /// 父节点
            /// </summary>
            public Node Parent { get; set; }
            /// <summary>
            /// 子节点
            /// </summary>
            public List<Node> Children { get; set; }
            /// <summary>
            /// 类型：页面、窗口
            /// </summary>
            public NodeTypes Type { get; set; }
        }
        /// <summary>
        /// 来源类型
        /// </summary>
        private enum NodeTypes
        {
            /// <summary>
            /// Nodes of type 页面 are replaced when their frame receives a new page. Nodes of type 窗口
            /// are skipped by a non-forced DisposeAllChild and are disposed when their own window
            /// closes.
            /// </summary>
            页面,
            窗口
        }
        #endregion

        /// <summary>
        /// Registers the root model: its node has no parent, takes the model's Name, and the model
        /// becomes _Model. Calling this twice adds a second node and a second list entry for the
        /// same model.
        /// </summary>
        public void SetModel(HViewModelBase model)
        {
            Node _node = new Node()
            {
                Model = model,
                Name = model.Name,
                Type = NodeTypes.页面
            };
            _Model = model;
            _BaseModels.Add(model);
            _BaseNodes.Add(_node);
        }

        /// <summary>
        /// Passes an empty frame name, which AddPageNode and Exiting then match like any other
        /// frame name.
        /// </summary>
        public bool Navigate(Uri uri, Action<HViewModelBase> Callback = null, object data = null)
        {
            return Navigate(uri, string.Empty, Callback, data);
        }
        public bool Navigate(Uri uri, string frame_name, Action<HViewModelBase> Callback = null, object data = null)
        {
            try
            {
                // With exit checking on, Exiting asks every model in the subtree currently in this
                // frame whether it may leave; a single refusal cancels navigation and returns
                // false.
                if (IsExitCheck && !Exiting(_Model, frame_name))
                {
                    return false;
                }
                HViewModelBase _parent = null;
                // The nearest open window's DataContext is passed to RealUri as the parent. It can
                // differ from _Model when _Model is a page inside that window.
                Window parentWindow = ParentOfWindow(_Model);

                if(parentWindow != null)
                {
                    _parent = parentWindow.DataContext as HViewModelBase;
                }

                var model = ModelManager.CreateModelManager(_BaseModelTypes, uri).RealUri(
                    uri, data, out Uri url, out Action InitializedCallback, _parent);
                // A null model from RealUri ends navigation with false, and no state has changed
                // by then.
                if (model == null) return false;
                // Parent, the shared context (null when there is no current model) and the
                // requested Url are set before Callback runs, so the callback sees a fully wired
                // model.
                model.Parent = _Model;
                model.SetContext(_Model?.Context);
                model.Url = uri;

                // Clearing Current marks the model as a page, so ParentOfWindow walks past it to
                // the window that hosts the frame.
                if (model.Windowbase != null)
                {
                    model.Windowbase.Current = null;
                }
                if (Callback != null)
                {
                    Callback(model);
                }
                // AddPageNode returns true on every path, so this branch depends only on _Model.
                // Without a current model, the new model is created and its callbacks run, but no
                // node is added and it is handed to no frame.
                if (_Model != null && AddPageNode(_Model, model, frame_name))
                {
                    // The model is handed to _Model.Navigate only after AddPageNode has disposed
                    // the frame's previous page.
                    _Model.Navigate(model, frame_name);
                    if (_NavigaterSource != null)
                    {
                        _NavigaterSource.AddNavigater(model, uri, data);
                    }

                    if (model.GotoPage != null)
                    {
                        model.GotoPage();
                    }
                }
                // InitializedCallback from RealUri runs last, after placement, and also runs when
                // _Model was null.
                if (InitializedCallback != null)
                {
                    InitializedCallback();
                }
                return true;
            }
            catch (Exception ex)
            {
                // Every exception is logged, passed to the error callback and turned into false,
                // so callers of Navigate never see it.
                LogLocalFactory.LogError(ex.Message, ex);
                if (ErrorCallBackAction != null)
                {
                    ErrorCallBackAction();
                }
                return false;
            }
        }

        /// <summary>
        /// 在它的父级窗口打开一个窗体，并用背景进行遮罩。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="uri"></param>
        /// <param name="OpenCallback"></param>
        /// <param name="data"></param>
        /// <param name="isResize"></param>
        /// <param name="isModal"></param>
        public void OpenWindow<T>(Uri uri, Action<HViewModelBase> OpenCallback = null, object data = null,
            bool isResize = false, bool isModal = true) where T : Window
        {
            try
            {
                Action InitializedCallback = null;
                // Unlike Navigate, this passes no parent window model to RealUri. A null model
                // throws on the next line and ends in the catch below.
                var model = ModelManager.CreateModelManager(_BaseModelTypes, uri)
                    .RealUri(uri, data, out Uri url, out InitializedCallback);
                model.Parent = _Model;
                model.SetContext(_Model?.Context);
                model.Url = uri;

                // T needs a public parameterless constructor for Activator.CreateInstance.
                var window = Activator.CreateInstance(typeof(T)) as Window;
                window.DataContext = model;
                // The header always takes the model's Name; a fresh Windowbase is created when the
                // model has none.
                if (model.Windowbase == null)
                {
                    model.Windowbase = new WindowModelBase()
                    {
                        Header = model.Name
                    };
                }
                else
                {
                    model.Windowbase.Header = model.Name;
                    // A command from SetConfirmCommand is used only when the model's existing
                    // Windowbase has no ConfirmCommand.
                    if (model.Windowbase.ConfirmCommand == null)
                    {
                        model.Windowbase.ConfirmCommand = ConfirmCommand;
                    }
                }
                model.Windowbase.IsResize = isResize;
                // Setting Current marks this model as owning a window, so ParentOfWindow stops
                // here for its descendants.
                model.Windowbase.Current = window;

                if (isResize)
                {
                    model.Windowbase.Current.SizeToContent = SizeToContent.Manual;
                    model.Windowbase.Current.WindowState = WindowState.Maximized;
                }
                // On close, the model's ClosedCommand runs and its node is force-disposed, then
                // the node is detached from its parent. Force applies only to this node: page
                // descendants are disposed, while child window nodes are left to their own
                // windows.
                window.Closed += (e, i) =>
                {
                    if (model.Windowbase.ClosedCommand != null)
                    {
                        model.Windowbase.ClosedCommand.Execute(null);
                    }
                    Node _node = _BaseNodes.FirstOrDefault(N => N.Model == model);
                    if (_node != null)
                    {
                        DisposeAllChild(_node, true);
                        if (_node.Parent != null && _node.Parent.Children != null)
                        {
                            _node.Parent.Children.Remove(_node);
                        }
                    }
                };
                // Deferring InitializedCallback to Loaded makes it run once the window's visual
                // tree exists, not at creation.
                window.Loaded += (e, i) =>
                {
                    if (InitializedCallback != null)
                    {
                        InitializedCallback();
                    }
                };
                if (OpenCallback != null)
                {
                    OpenCallback(model);
                }
                // If the current model is already disposed, the window is abandoned before any
                // node is added and before it is shown.
                if (_Model != null && _Model.DisposeState)
                {
                    return;
                }

                // The node must exist before ShowDialog, which blocks until the window closes,
                // because the Closed handler looks the node up.
                AddWindowNode(_Model, model);

                // The parent is the nearest window above _Model, or the main window when there is
                // none.
                var _parent = ParentOfWindow(_Model);
                if (_parent == null)
                {
                    _parent = Application.Current.MainWindow;
                }

                if (isModal)
                {
                    // Only a modal window gets an Owner; a modeless one keeps its parent in Tag
                    // and is not forced on top.
                    window.Owner = _parent;
                    model.Windowbase.IsShowDialog = isModal;
                    window.ShowDialog();
                }
                else
                {
                    window.Topmost = false;
                    window.Tag = _parent;
                    window.Show();
                }

            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError(ex.Message, ex);
                if (ErrorCallBackAction != null)
                {
                    ErrorCallBackAction();
                }
            }
        }
        /// <summary>
        /// 判断外部程序是否打开
        /// </summary>
        /// <param name="uri">外部程序的完整路径</param>
        /// <returns></returns>
        public static bool IsOpened(Uri uri)
        {
            string path = uri.OriginalString.Split('?')[0].ToLower();
            Dictionary<string, object> param = Uri.UnescapeDataString(uri.Query).Split(new char[] { '?', '&' })
                .Skip(1).ToDictionary(str => str.Substring(0, str.IndexOf('=')).ToLower(),
                str => (object)str.Substring(str.IndexOf('=') + 1).ToLower());
            var _OldUri = _OutAppList.Keys.FirstOrDefault(T => T.OriginalString.Split('?')[0].ToLower() == path);
            if (_OldUri != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 打开外部程序
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="data"></param>
        public static void ShowOutApp(Uri uri, bool isCheckReset = true, Action<OutAppModelBase> BeginInitCallback = null, object data = null)
        {
            try
            {
                Process app = null;
                string path = uri.OriginalString.Split('?')[0].ToLower();
                Dictionary<string, object> param = Uri.UnescapeDataString(uri.Query).Split(new char[] { '?', '&' })
                    .Skip(1).ToDictionary(str => str.Substring(0, str.IndexOf('=')).ToLower(),
                    str => (object)str.Substring(str.IndexOf('=') + 1).ToLower());
                var _OldUri = _OutAppList.Keys.FirstOrDefault(T => T.OriginalString.Split('?')[0].ToLower() == path);
                // A program with the same path is already running. If the user confirms, it is
                // closed and a new one is started below; otherwise its window is brought forward
                // and its model is re-initialised with the new query and data.
                if (_OldUri != null)
                {
                    var value = _OutAppList[_OldUri];
                    // With isCheckReset false, no prompt is shown and the running program is
                    // always reused.
                    if (isCheckReset && NavigationConfig.NavigationBehavior.Confirm("提示", "工具已打开，是否重新打开？"))
                    {
                        CloseOutApp(value);
                    }
                    else
                    {
                        _OutAppList.TryGetValue(_OldUri, out value);
                        if (value != null && !value.HasExited)
                        {
                            // The window calls are made only while the process has not exited,
                            // using its main window handle.
                            WindowHelper.ShowWindow(value.MainWindowHandle, 5);
                            WindowHelper.SetForegroundWindow(value.MainWindowHandle);
                        }
                        if (_OutAppInfoList.ContainsKey(_OldUri))
                        {
                            _OutAppInfoList[_OldUri].Item3.InitOutAppInfo(param, data);
                        }
                        return;
                    }
                }
                Uri _Uri = _OutAppList.Keys.FirstOrDefault(T => T.OriginalString == uri.OriginalString);
                if (_Uri != null)
                {
                    app = _OutAppList[_Uri];
                    app.Start();
                }
                else
                {
                    // Only a path registered through RegisterOutAppModel can be launched; any
                    // other path shows an alert on the UI thread.
                    if (_OutAppModelTypes.ContainsKey(path))
                    {
                        var outModel = Activator.CreateInstance(_OutAppModelTypes[path]) as OutAppModelBase;
                        if (BeginInitCallback != null)
                        {
                            BeginInitCallback.Invoke(outModel);
                        }
                        // InitOutAppInfo sees the query pairs before the token is added; the token
                        // then travels as one more argument.
                        outModel.InitOutAppInfo(param, data);
                        string token = NavigationConfig.NavigationBehavior.CreateToken();
                        param.Add("token", token);
                        // Arguments are the pairs joined as key:value with spaces, for example a:1
                        // b:x token:<value> for the URI above.
                        ProcessStartInfo start = new ProcessStartInfo(outModel.GetFullFileName())
                        {
                            Arguments = string.Join(" ", param.Select<KeyValuePair<string, object>, string>(T =>
                             $"{T.Key}:{T.Value}").ToList()),
                        };
                        app = Process.Start(start);
                        // Exited fires only when EnableRaisingEvents is true; removing the handler
                        // before adding it keeps a single subscription.
                        app.EnableRaisingEvents = true;
                        app.Exited -= process_Exited;
                        app.Exited += process_Exited;
                        if (app != null)
                        {
                            // Both tables are keyed by the full requested URI including its query,
                            // while lookups by path compare only the part before ?.
                            _OutAppList.Add(uri, app);
                            _OutAppInfoList.Add(uri, new Tuple<string, string, OutAppModelBase>(outModel.PipeName, token, outModel));
                        }
                    }
                    else
                    {
                        ViewModelBase.InvokeOnUIThread(() =>
                        {
                            NavigationConfig.NavigationBehavior.Alert("未注册外部程序。");
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError(ex.Message, ex);
                ViewModelBase.InvokeOnUIThread(() =>
                {
                    NavigationConfig.NavigationBehavior.Alert("无法打开外部程序。");
                });
            }
        }

        /// <summary>
        /// Exited is raised on a worker thread, so the table changes are marshalled to the UI
        /// thread. The loop breaks right after Remove so the changed dictionary is not enumerated
        /// further, and the program's OutAppModelBase is disposed.
        /// </summary>
        private static void process_Exited(object sender, EventArgs e)
        {
            ViewModelBase.InvokeOnUIThread(() =>
            {
                foreach (var key in _OutAppList.Keys)
                {
                    if (_OutAppList[key].Equals(sender))
                    {
                        _OutAppList.Remove(key);
                        _OutAppInfoList[key].Item3.Dispose();
                        _OutAppInfoList.Remove(key);
                        break;
                    }
                }
            });
        }
        /// <summary>
        /// Keeps one page per frame name under a parent. If the last child with childName holds the
        /// same model Key, nothing is added; a different model is detached and its subtree disposed
        /// without force before the new node is appended. For example, children [A in main] plus B
        /// into main leave [B in main] with A disposed, and placing B into main again changes
        /// nothing.
        /// </summary>
        private bool AddPageNode(HViewModelBase model, HViewModelBase childModel,string childName)
        {
            lock (LockObj)
            {
                childModel.Parent = model;
                Node _node = new Node()
                {
                    Model = childModel,
                    Name = childName,
                    Type = NodeTypes.页面
                };
                // When the parent model has no node, the new node is still registered globally,
                // but it has no parent and joins no child list.
                Node _parent = _BaseNodes.FirstOrDefault(T => T.Model == model);
                _node.Parent = _parent;
                if (_parent != null)
                {
                    if (_parent.Children != null)
                    {
                        Node item = _parent.Children.LastOrDefault(T => T.Name == childName);
                        if (item != null && item.Model.Key == childModel.Key)
                        {
                            return true;
                        }else if (item != null)
                        {
                            _parent.Children.Remove(item);
                            DisposeAllChild(item);
                            item.Parent = null;
                        }
                        _parent.Children.Add(_node);
                    }
                    else
                    {
                        _parent.Children = new List<Node> { _node };
                    }
                }
                _BaseNodes.Add(_node);
                _BaseModels.Add(childModel);
                return true;
            }
        }
        /// <summary>
        /// Off by default, so Navigate asks nothing before replacing a frame's page.
        /// </summary>
        internal bool IsExitCheck = false;
        public  NavigationService SetIsExitCheck(bool isExitCheck)
        {
            IsExitCheck = isExitCheck;
            return this;
        } 
        //判断是否允许退出
        internal bool Exiting(HViewModelBase model, string childName)
        {
            // Returns true (may leave) when the model has no node or nothing occupies childName
            // under it; otherwise the last child with that name decides through CheckExit.
            var _parent = _BaseNodes.FirstOrDefault(T => T.Model == model);
            if (_parent != null && _parent.Children != null)
            {
                var _child = _parent.Children.LastOrDefault(T => T.Name == childName);
                if (_child != null)
                {
                    return CheckExit(_child);
                }
            }
            return true;
        }
        /// <summary>
        /// Depth-first walk: each node's model is asked through Navigated with itself as argument,
        /// then each descendant, window nodes included, and the first false stops the walk.
        /// </summary>
        bool CheckExit(Node node)
        {
            if (node == null)
                return true;
            if (!node.Model.Navigated(node.Model))
            {
                return false;
            }

            if (node.Children != null && node.Children.Count > 0)
            {
                foreach (var child in node.Children)
                {
                    if (!CheckExit(child))
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Window nodes keep an empty Name, so any frame name other than the empty one never
        /// matches them in AddPageNode or Exiting.
        /// </summary>
        private void AddWindowNode(HViewModelBase model, HViewModelBase childModel)
        {
            lock (LockObj)
            {
                childModel.Parent = model;
                Node _node = new Node()
                {
                    Model = childModel,
                    Type = NodeTypes.窗口
                };


                Node _parent = _BaseNodes.FirstOrDefault(T => T.Model == model);
                _node.Parent = _parent;
                if (_parent != null)
                {
                    if (_parent.Children != null)
                    {
                        _parent.Children.Add(_node);
                    }
                    else
                    {
                        _parent.Children = new List<Node> { _node };
                    }
                }
                _BaseNodes.Add(_node);
                _BaseModels.Add(childModel);
            }
        }
        /// <summary>
        /// 释放一个窗体及他的子节点
        /// </summary>
        /// <param name="node"></param>
        private void DisposeAllChild(Node node, bool isForce = false)
        {
            // Without force, window nodes are left untouched. Stationary models are only dropped
            // from both registries, not disposed, and their children are not visited.
            if (!isForce)
            {
                if (node.Type == NodeTypes.窗口)
                {
                    return;
                }
                else if (node == null || node.Model.IsStationary)
                {
                    var _remove_node = _BaseNodes.FirstOrDefault(T => T.Key == node.Key);
                    if (_remove_node != null)
                    {
                        _BaseNodes.Remove(_remove_node);
                    }
                    var _remove_model = _BaseModels.FirstOrDefault(T => T.Key == node.Model.Key);
                    if (_remove_model != null)
                    {
                        _BaseModels.Remove(_remove_model);
                    }
                    return;
                }
            }
            // Children are disposed first and without force, so nested windows survive and nested
            // pages are disposed; the child list is then cleared.
            if (node.Children != null && node.Children.Count > 0)
            {
                foreach (var child in node.Children)
                {
                    DisposeAllChild(child);
                }
                node.Children.Clear();
            }
            // Entries are found by the node's GUID Key and the model's Key. The model is then
            // disposed, cleared and flagged with DisposeState, which OpenWindow checks.
            var _node = _BaseNodes.FirstOrDefault(T => T.Key == node.Key);
            if (_node != null)
            {
                _BaseNodes.Remove(_node);
            }
            var _model = _BaseModels.FirstOrDefault(T => T.Key == node.Model.Key);
            if (_model != null)
            {
                _BaseModels.Remove(_model);
            }
            node.Model.Dispose();
            node.Model.Clear();
            node.Model.DisposeState = true;
        }
        /// <summary>
        /// 释放自身节点与关系
        /// </summary>
        internal void Dispose()
        {
            //Windows的子页面级联Dispose
            Node _Last_Node = _BaseNodes.FirstOrDefault(N => N.Model == _Model);
            // Disposes the current model's subtree with non-forced DisposeAllChild, then removes
            // its registry entries and disposes the model itself.
            if (_Last_Node != null)
            {
                if (_Last_Node.Children != null && _Last_Node.Children.Count > 0)
                {
                    foreach (var child in _Last_Node.Children)
                    {
                        DisposeAllChild(child);
                    }
                    _Last_Node.Children.Clear();
                }
                // Removes every node and entry carrying this Key, which covers a model that was
                // registered more than once, for example by repeated SetModel calls.
                _BaseNodes.Where(T => T.Model.Key == _Last_Node.Model.Key).ToList().ForEach((T) =>
                {
                    _BaseNodes.Remove(T);
                });
                _BaseModels.Where(T => T.Key == _Last_Node.Model.Key).ToList().ForEach(T =>
                {
                    _BaseModels.Remove(T);
                });
                _Last_Node.Model.Dispose();
                _Last_Node.Model.DisposeState = true;
            }
        }
    }
}
