/*
 * Drives the desktop client's startup and shutdown: single-instance detection, a splash window on
 * its own thread, global exception hooks, reading version and machine identity, preparing and
 * migrating the local SQLite database, filling caches and registering module pages before
 * auto-login. Startup calls the other steps in a fixed order. GetSystemContext must run before
 * ExecutedDB, which reads SystemContext.MachineCode and SystemContext.Product.InstalledVersion.
 * CheckDbIsExist must run before any database query. The remaining public helpers cover chart
 * limits, VM detection, activation files and Windows services, and are called from elsewhere on
 * demand.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceProcess;
using ThinkingTools.Admin.Security;
using System.Windows;
using System.IO;
using System.Text;
using System.Diagnostics;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.ServiceProxy;
using RelationshipDepict.Dto;
using Miverio.IA.LogService.LogLocal;
using Miverio.IA.Client.Common;
using System.Threading;
using System.Windows.Threading;
using System.Data.Common;
using System.IO.Pipes;
using Miverio.IA.Infrastructure.Core.Cache;
using Miverio.IA.Infrastructure.Core.Adapter;
using Castle.Windsor;
using Newtonsoft.Json;
using EvroNix.UserManage;
using EvroNix.Web.Contract;
using System.Threading.Tasks;
using Miverio.IA.Infrastructure.Core;
using EvroNix.Messages;
using EvroNix.Controls;
using EvroNix.Windows;
using Miverio.IA.WebApiClient;
using Miverio.IA.Client.Auth;
using RelationshipDepict.View;
using EvroNix.Quartz;
using Miverio.IA.Client.Themes;
using Microsoft.Win32;
using ThinkingTools.Admin.Security.Model;
using AltaRa.Admin.Security;

namespace RelationshipDepict
{
    /// <summary>
    /// 应用程序帮助类
    /// </summary>
    public class ApplicationHelper
    {
        /// <summary>
        /// Holds the single-instance mutex for the life of the process; keeping it in a static
        /// field keeps it reachable, so it is not collected and its handle is not released while
        /// the app runs.
        /// </summary>
        static Mutex _mutex;
        /// <summary>
        /// Times each step with stopwatch and the whole run with sww, logging milliseconds after
        /// each. The update check is started as a Task after GetSystemContext, so it runs alongside
        /// the database, prepare and view-registration steps. Its result is only awaited near the
        /// end.
        /// </summary>
        internal static void Startup(App app)
        {
            Stopwatch sww = new Stopwatch();
            sww.Start();
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            // Passes ExitApplication as the exit action, so a second launch signals the running
            // instance and terminates before any other step runs.
            CheckAppIsMultiStart(SystemContext.Product.ProductName, () =>
            {
                ExitApplication();
            });
            stopwatch.Stop();
            LogLocalFactory.LogInfo($"检查是否启动：{stopwatch.ElapsedMilliseconds}");

            stopwatch.Restart();
            CreateTransitionWindow();
            stopwatch.Stop();
            LogLocalFactory.LogInfo($"创建过度界面：{stopwatch.ElapsedMilliseconds}");

            stopwatch.Restart();
            ThemeController.LoadTheme(App.modules);
            stopwatch.Stop();
            LogLocalFactory.LogInfo($"加载主题 ：{stopwatch.ElapsedMilliseconds}");

            stopwatch.Restart();
            DealException(app);
            stopwatch.Stop();
            LogLocalFactory.LogInfo($"异常处理：{stopwatch.ElapsedMilliseconds}");

            stopwatch.Restart();
            VersionInfoViewModel model0 = new VersionInfoViewModel();
            GetSystemContext();
            stopwatch.Stop();
            LogLocalFactory.LogInfo($"获取系统上下文：{stopwatch.ElapsedMilliseconds}");

            stopwatch.Restart();
            // Started after GetSystemContext so that version data is already populated. It is not
            // awaited here, so the following steps overlap with the check.
            Task<bool> task = model0.CheckedUpdate();

            CheckDbIsExist();
            stopwatch.Stop();
            LogLocalFactory.LogInfo($"判断数据库是否存在：{stopwatch.ElapsedMilliseconds}");

            stopwatch.Restart();
            Prepare();
            stopwatch.Stop();
            LogLocalFactory.LogInfo($"预处理：{stopwatch.ElapsedMilliseconds}");

            stopwatch.Restart();
            ExecutedDB();
            stopwatch.Stop();
            LogLocalFactory.LogInfo($"执行脚本：{stopwatch.ElapsedMilliseconds}");

            stopwatch.Restart();
            SetAlignment();
            stopwatch.Stop();
            LogLocalFactory.LogInfo($"改系统默认左右手操作：{stopwatch.ElapsedMilliseconds}");

            stopwatch.Restart();
            RegisterView();
            stopwatch.Stop();
            LogLocalFactory.LogInfo($"注册模块界面：{stopwatch.ElapsedMilliseconds}");

            stopwatch.Restart();
            // Waits at most 3000 ms. If the check has not finished by then, the forced-update
            // dialog is skipped for this launch. If the task faulted, Wait rethrows its exception
            // as an AggregateException.
            if (task.Wait(3000) && task.Result)
            {
                model0.IsForeceUpdate = task.Result;
                LogLocalFactory.LogInfo("执行了强制升级");
                // The update command is executed before the dialog is built. ShowDialog then
                // blocks Startup until that window closes, so AutoLogin only runs afterwards.
                model0.UpdateCommand.Execute(null);
                VersionInfoView statemanage = new VersionInfoView()
                {
                    DataContext = model0,
                };
                DialogWindow uw = new DialogWindow()
                {
                    Content = statemanage,
                    WindowStyle = WindowStyle.None,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ShowTitle = Visibility.Collapsed,
                };

                // Hands the dialog window to the view model so the model can act on the window it
                // is shown in.
                model0.Windowbase.Current = uw;
                uw.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                uw.ShowDialog();
            }
            stopwatch.Stop();
            LogLocalFactory.LogInfo($"检查升级：{stopwatch.ElapsedMilliseconds}");

            stopwatch.Restart();
            AutoLogin();
            stopwatch.Stop();
            LogLocalFactory.LogInfo($"自动登陆：{stopwatch.ElapsedMilliseconds}");
            stopwatch.Restart();

            sww.Stop();
            LogLocalFactory.LogInfo($"总花费：{sww.ElapsedMilliseconds}");

        }

        /// <summary>
        /// Runs last in Startup, after the database, caches and module pages are ready. Reminder
        /// preloading is registered before the user account is initialised.
        /// </summary>
        private static void AutoLogin()
        {
            //注册预加载事项提醒入口
            RemindTimeQuartzManager.Instance.PreLoad();

            //自动登陆用户
            UserAccountManager.Instance.Init();
        }

        /// <summary>
        /// Makes sure the per-user data folder, database and attachments folder exist. Any
        /// exception is logged and swallowed, so Startup continues even if the copy or script
        /// fails.
        /// </summary>
        public static void CheckDbIsExist()
        {
            try
            {
                //数据库备份泄密问题，辗转准备放在用户目录下进行加密保存数据库
                //创建文件夹存数据库
                if (!Directory.Exists(FileAndFolderConstants.LocalApplicationDataPath))
                {
                    Directory.CreateDirectory(FileAndFolderConstants.LocalApplicationDataPath);
                }
                //当数据库不存在时，覆盖原数据库文件
                if (!File.Exists(FileAndFolderConstants.LocalApplicationDBPath))
                {
                    // Copies the whole shared Db directory into the per-user data folder only when
                    // the database file is absent, so an existing user database is never
                    // overwritten here.
                    FileHelper.CopyDirectory(FileAndFolderConstants.CommonDataDBPath, Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db"));
                    //执行更新脚本
                    ProcessHelper.RunProcessInNoWindow(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "update.bat"));
                    // update.bat and update.sql are deleted as soon as the hidden process run
                    // returns, so they do not stay beside the copied database.
                    File.Delete(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "update.bat"));
                    File.Delete(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "update.sql"));
                }
                //创建文件夹存放附件
                if (!Directory.Exists(FileAndFolderConstants.LocalApplicationAttachFilesPath))
                {
                    Directory.CreateDirectory(FileAndFolderConstants.LocalApplicationAttachFilesPath);
                }
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError("初始化脚本失败", ex);
            }

        }

        /// <summary>
        /// 执行数据库文件脚本 
        /// 在CheckDbIsExist()后，如果脚本文件和当前运行版本号相同，不执行。
        /// </summary>
        private static void ExecutedDB()
        {

            // Runs the schema-specific script only when the UserId column is missing from
            // t_rs_thinkingchart. Once a run adds the column, later launches skip this block.
            if (!RelationshipDepictProxy.Instance.CheckColumnExists("t_rs_thinkingchart", "UserId"))
            {
                //检索  执行强制脚本
                File.Copy(Path.Combine(FileAndFolderConstants.CommonDataDBPath, "thinkingchartupdate.bat"), Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "thinkingchartupdate.bat"), true);
                File.Copy(Path.Combine(FileAndFolderConstants.CommonDataDBPath, "thinkingchartupdate.sql"), Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "thinkingchartupdate.sql"), true);

                File.Copy(Path.Combine(FileAndFolderConstants.CommonDataDBPath, "System.Data.SQLite.dll"), Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "System.Data.SQLite.dll"), true);

                File.Copy(Path.Combine(FileAndFolderConstants.CommonDataDBPath, "BrainMapDBDeEncrypted.exe"), Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBDeEncrypted.exe"), true);
                File.Copy(Path.Combine(FileAndFolderConstants.CommonDataDBPath, "BrainMapDBDeEncrypted.dll"), Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBDeEncrypted.dll"), true);
                File.Copy(Path.Combine(FileAndFolderConstants.CommonDataDBPath, "BrainMapDBDeEncrypted.runtimeconfig.json"), Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBDeEncrypted.runtimeconfig.json"), true);
                File.Copy(Path.Combine(FileAndFolderConstants.CommonDataDBPath, "BrainMapDBEncrypted.exe"), Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBEncrypted.exe"), true);
                File.Copy(Path.Combine(FileAndFolderConstants.CommonDataDBPath, "BrainMapDBEncrypted.dll"), Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBEncrypted.dll"), true);
                File.Copy(Path.Combine(FileAndFolderConstants.CommonDataDBPath, "BrainMapDBEncrypted.runtimeconfig.json"), Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBEncrypted.runtimeconfig.json"), true);

                File.Copy(Path.Combine(FileAndFolderConstants.CommonDataDBPath, "SQLite.Interop.dll"), Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "SQLite.Interop.dll"), true);

                File.Copy(Path.Combine(FileAndFolderConstants.CommonDataDBPath, "sqlite3.exe"), Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "sqlite3.exe"), true);
                // The script is run only after all the helper executables and libraries it may
                // need have been copied next to it in the Db folder.
                ProcessHelper.RunProcessInNoWindow(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "thinkingchartupdate.bat"));
                File.Delete(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "thinkingchartupdate.bat"));
                File.Delete(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "thinkingchartupdate.sql"));

                // The delete list does not include sqlite3.exe, so that file stays in the Db
                // folder after this block.
                File.Delete(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "System.Data.SQLite.dll"));

                File.Delete(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBDeEncrypted.exe"));
                File.Delete(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBDeEncrypted.dll"));
                File.Delete(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBDeEncrypted.runtimeconfig.json"));
                File.Delete(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBEncrypted.exe"));
                File.Delete(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBEncrypted.dll"));
                File.Delete(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBEncrypted.runtimeconfig.json"));
                File.Delete(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "SQLite.Interop.dll"));
            }
            // Reads SystemContext.MachineCode, so it depends on GetMachineCode having run in
            // GetSystemContext earlier in Startup.
            RelationshipDepictProxy.Instance.UpdateThinkingChartCreatorid(SystemContext.MachineCode);
            //获取系统设置信息
            SystemSettingDto version = RelationshipDepictProxy.Instance.GetSetting("version");
            if (version?.Value != SystemContext.Product.InstalledVersion.ToString())
            {
                //更新：执行更新脚本
                File.Copy(Path.Combine(FileAndFolderConstants.CommonDataDBPath, "update.bat"), Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "update.bat"), true);
                File.Copy(Path.Combine(FileAndFolderConstants.CommonDataDBPath, "update.sql"), Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "update.sql"), true);


                File.Copy(Path.Combine(FileAndFolderConstants.CommonDataDBPath, "System.Data.SQLite.dll"), Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "System.Data.SQLite.dll"), true);

                File.Copy(Path.Combine(FileAndFolderConstants.CommonDataDBPath, "BrainMapDBDeEncrypted.exe"), Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBDeEncrypted.exe"), true);
                File.Copy(Path.Combine(FileAndFolderConstants.CommonDataDBPath, "BrainMapDBDeEncrypted.dll"), Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBDeEncrypted.dll"), true);
                File.Copy(Path.Combine(FileAndFolderConstants.CommonDataDBPath, "BrainMapDBDeEncrypted.runtimeconfig.json"), Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBDeEncrypted.runtimeconfig.json"), true);
                File.Copy(Path.Combine(FileAndFolderConstants.CommonDataDBPath, "BrainMapDBEncrypted.exe"), Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBEncrypted.exe"), true);
                File.Copy(Path.Combine(FileAndFolderConstants.CommonDataDBPath, "BrainMapDBEncrypted.dll"), Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBEncrypted.dll"), true);
                File.Copy(Path.Combine(FileAndFolderConstants.CommonDataDBPath, "BrainMapDBEncrypted.runtimeconfig.json"), Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBEncrypted.runtimeconfig.json"), true);

                File.Copy(Path.Combine(FileAndFolderConstants.CommonDataDBPath, "SQLite.Interop.dll"), Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "SQLite.Interop.dll"), true);

                File.Copy(Path.Combine(FileAndFolderConstants.CommonDataDBPath, "sqlite3.exe"), Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "sqlite3.exe"), true);
                // Same copy, run and delete sequence as the schema block above, but driven by
                // update.bat and update.sql. Exceptions here are not caught, so they propagate out
                // of Startup.
                ProcessHelper.RunProcessInNoWindow(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "update.bat"));
                File.Delete(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "update.bat"));
                File.Delete(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "update.sql"));

                File.Delete(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "System.Data.SQLite.dll"));

                File.Delete(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBDeEncrypted.exe"));
                File.Delete(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBDeEncrypted.dll"));
                File.Delete(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBDeEncrypted.runtimeconfig.json"));
                File.Delete(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBEncrypted.exe"));
                File.Delete(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBEncrypted.dll"));
                File.Delete(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "BrainMapDBEncrypted.runtimeconfig.json"));
                File.Delete(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Db", "SQLite.Interop.dll"));
            }
        }


        /// <summary>
        /// Starts background services and registers the runtime pieces that later database and UI
        /// calls use. It then loads the dictionary tables into the shared DataCache.
        /// </summary>
        private static void Prepare()
        {
            //启动事项提醒
            RemindTimeQuartzManager.Instance.CheckStart();
            //启动网络检查
            NetWorkDetection.Instance.Init();
            //启动转圈
            BusyLoading.Init();

            //订阅消息
            MessageEventBus.Instance.Subscribe(MessageTokens.ShowError, ShowErrorHandle);

            //系统编码
            DbProviderFactories.RegisterFactory("System.Data.Sqlite", "System.Data.SQLite.SQLiteFactory, System.Data.SQLite, Version=1.0.102.0, Culture=neutral, PublicKeyToken=db937bc2d44ff139");
            // Makes code-page encodings (beyond the built-in Unicode and ASCII ones) available
            // through Encoding.GetEncoding on .NET Core and later.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // Called after the SQLite provider has been registered under "System.Data.Sqlite" just
            // above.
            MessageHelper.Register();
            //设置自动映射
            new AutomapperTypeAdapterFactory();

            //设置代理工厂
            SystemContext.ProxyFactory = new ProxyFactory();
            //注册 Ioc  接口 实现类
            Container.Current.Install(Castle.Windsor.Installer.FromAssembly.Instance(Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Miverio.IA.Infrastructure.Core.dll"))));

            #region 系统初始化缓存

            // Both dictionary lists are cached under fixed keys, "system/dictionary" and
            // "system/dictionarytype". Any reader must use these exact strings.
            List<Dto.DictionaryInfoDto> dictionaryInfoDtos = RelationshipDepictProxy.Instance.GetAllDictionary();
            DataCache.Set("system/dictionary", dictionaryInfoDtos);

            List<Dto.DictionaryTypeDto> dictionaryTypeDtos = RelationshipDepictProxy.Instance.GetAllDictionaryType();
            DataCache.Set("system/dictionarytype", dictionaryTypeDtos);

            IconResourceController.FlagIconInit();

            #endregion

        }

        /// <summary>
        /// Handles ShowError messages from the event bus. It acts only when Source is an Exception
        /// and Argument is a string; any other payload is ignored. An empty title falls back to the
        /// exception's message.
        /// </summary>
        private static void ShowErrorHandle(object sender, MessageEventArgs args)
        {
            if (args.Source is Exception error && args.Argument is string title)
            {
                // The bus may raise the message from any thread, so the alert is marshalled onto
                // the UI thread before it is shown.
                ViewModelBase.InvokeOnUIThread(() =>
                {
                    var errorTitle = string.IsNullOrEmpty(title) ? error.Message : title;
                    ExceptionLogMessageBoxView.Alert(() => RealationLog.SendInfoLog(errorTitle), errorTitle);
                });
            }
        }

        /// <summary>
        /// Loads each module file named in App.modules from the base directory and registers its
        /// pages for navigation. Names with no matching file are skipped without error.
        /// </summary>
        private static void RegisterView()
        {
            foreach (var item in App.modules)
            {
                if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item)))
                {
                    RegisterNavigation.RegisterPage(Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item)));
                }
            }
        }

        /// <summary>
        /// 创建用于过度的页面
        /// </summary>
        private static void CreateTransitionWindow()
        {
            // The splash window gets its own thread so it can render and respond while the main
            // thread blocks on the startup steps. ShowDialog runs a message loop on that thread.
            Thread thr = new Thread(new ThreadStart(() =>
            {
                StartWindow mainwindow = new StartWindow();
                StartWindowModel model = new StartWindowModel();
                mainwindow.DataContext = model;
                mainwindow.ShowDialog();
                Dispatcher.Run();    // Here we create a dispatcher loop (infinite loop) for the current thread (the secondary thread).
            }));
            // WPF windows require an STA thread. IsBackground lets the process exit without
            // waiting for this thread.
            thr.SetApartmentState(ApartmentState.STA);
            thr.IsBackground = true;
            thr.Start();
        }


        /// <summary>
        /// The Mutex constructor's out value is true only when this process created the named
        /// mutex. When it is false, another process already holds it: this process connects to the
        /// named pipe, writes "show", and runs the exit action. The return value is that out value,
        /// and any exception is shown and reported as true.
        /// </summary>
        public static bool CheckAppIsMultiStart(string appName, Action beforeExitAppAction)
        {
            try
            {
                bool isAlreadyRunning = false;
                _mutex = new Mutex(true, appName, out isAlreadyRunning);
                if (!isAlreadyRunning)
                {
                    using (var pipeClient = new NamedPipeClientStream("BrainMapPipe"))
                    {
                        // Connect without a timeout waits until a server on that pipe name accepts
                        // the connection.
                        pipeClient.Connect();
                        using (StreamWriter w = new StreamWriter(pipeClient))
                        {
                            // AutoFlush makes the "show" line go out at once, before the writer
                            // and the pipe are disposed.
                            w.AutoFlush = true;
                            w.WriteLine("show");
                        }
                    }
                    beforeExitAppAction();
                }
                return isAlreadyRunning;
            }
            catch (Exception ex)
            {
                ex.Show();
                return true;
            }
        }

        /// <summary>
        /// 设置左右手操作
        /// </summary>
        public static void SetAlignment()
        {
            // When the system setting makes WPF menus drop right-aligned, this overwrites the
            // private static cache behind SystemParameters.MenuDropAlignment with false so popups
            // align left. It depends on the private field name: GetField returns null if no such
            // field exists, and SetValue would then throw.
            if (SystemParameters.MenuDropAlignment)
            {
                FieldInfo fieldInfo = typeof(SystemParameters).GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);
                fieldInfo.SetValue(null, false);
                bool MenuDropAlignment = SystemParameters.MenuDropAlignment;
            }
        }

        /// <summary>
        /// 处理系统异常
        /// </summary>
        public static void DealException(Application app)
        {
            //主线程异常
            app.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(UnhandledException);
            //非主线程异常
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledException);
        }

        #region 处理未知异常
        /// <summary>
        /// 处理未知异常
        /// </summary>
        private static void UnhandledException(object sender, EventArgs e)
        {
            // Pulls the exception from either the AppDomain or the Dispatcher argument type. It
            // shows a message (a specific one for OutOfMemoryException) and then ends the process.
            // A failure while doing so is only logged.
            try
            {
                Exception objException = null;
                //捕获非主线程异常
                if (e is UnhandledExceptionEventArgs)
                {
                    objException = (e as UnhandledExceptionEventArgs).ExceptionObject as Exception;
                }
                //捕获主线程异常
                if (e is DispatcherUnhandledExceptionEventArgs)
                {
                    objException = (e as DispatcherUnhandledExceptionEventArgs).Exception;
                }
                if (objException != null)
                {
                    if (objException is OutOfMemoryException)
                    {
                        objException.Show("程序内存溢出");
                    }
                    else
                    {
                        objException.Show("程序发生了未知错误，需要重启");
                    }

                    // Runs after the message box returns, so the user sees the message before the
                    // process ends.
                    ExitApplication();
                }
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError("系统异常", ex);
            }
        }
        #endregion
        /// <summary>
        /// Runs the optional callback first, then asks WPF to shut down with exit code 0. It then
        /// kills the current process so it ends even if other threads or windows are still alive.
        /// Exceptions are logged, not rethrown.
        /// </summary>
        public static void ExitApplication(Action beforExitAppAction = null)
        {
            try
            {
                if (beforExitAppAction != null)
                {
                    beforExitAppAction();
                }
                Application.Current.Shutdown(0);
                Process.GetCurrentProcess().Kill();
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError("关闭系统", ex);
            }

        }

        /// <summary>
        /// 刷新UI,优先度为None的时候，图像显示不正确
        /// </summary>
        /// <param name="priority"></param>
        public static void DoEvents(DispatcherPriority priority = DispatcherPriority.Background)
        {
            // Pushes a nested dispatcher frame and queues ExitFrame at the given priority. The
            // frame keeps pumping until that callback runs, so all queued work of higher priority
            // is processed first.
            DispatcherFrame dispatcherFrame = new DispatcherFrame();
            DispatcherOperation obj = Dispatcher.CurrentDispatcher.BeginInvoke(priority, exitFrameCallback, dispatcherFrame);
            Dispatcher.PushFrame(dispatcherFrame);

            // If the frame ended before the queued callback ran, the operation is aborted so it
            // does not fire later on a frame that no longer exists.
            if (obj.Status != DispatcherOperationStatus.Completed)
            {
                obj.Abort();
            }
        }

        /// <summary>
        /// A single cached delegate, so DoEvents does not allocate a new callback on each call.
        /// </summary>
        private static DispatcherOperationCallback exitFrameCallback = new DispatcherOperationCallback(ExitFrame);

        /// <summary>
        /// 退出框
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        private static object ExitFrame(object state)
        {
            ((DispatcherFrame)state).Continue = false;

            return null;
        }


        /// <summary>
        /// 获取允许建构图数量
        /// </summary>
        /// <returns></returns>
        public static int GetLimitChartCount()
        {
            // Returns the allowed chart count and also copies it, with the adjusted flag, into
            // SystemContext in the finally block. It then raises AppDataChanged.
            LimitChartModel limitChartModel = null;
            try
            {
                //是否达到最大限制
                SystemSettingDto systemSettingDto = RelationshipDepictProxy.Instance.GetSetting("LIMITCHARTCOUNTSETTING");
                // A missing or empty setting uses a default LimitChartModel, whose values come
                // from that class.
                if (systemSettingDto == null || string.IsNullOrEmpty(systemSettingDto.Value))
                {
                    systemSettingDto = new SystemSettingDto() { Key = "LIMITCHARTCOUNTSETTING" };
                    limitChartModel = new LimitChartModel();
                }
                else
                {
                    // The stored value is AES-decrypted, NUL characters left over from decryption
                    // are stripped, and the remaining JSON is deserialised.
                    limitChartModel = JsonConvert.DeserializeObject<LimitChartModel>(AESEncryption.AESDecrypt(systemSettingDto.Value, "<LIMIT_CHART_COUNT_SECRET_KEY>")?.Replace("\0", ""));
                }
            }
            catch (Exception ex)
            {
                // A failed read, decryption or parse also falls back to a default model, so the
                // finally block still has a model to publish.
                limitChartModel = new LimitChartModel();
                ex.CatchAndLog();
            }
            finally
            {
                SystemContext.MaxChartCount = limitChartModel.LimitChartCount;
                SystemContext.HasAdjustedChartCount = limitChartModel.HasAdjusted;
                SystemContext.AppDataChanged();
            }
            return limitChartModel.LimitChartCount;


        }

        /// <summary>
        /// Fills SystemContext with version data and the machine code. Startup calls it before
        /// ExecutedDB, which reads both.
        /// </summary>
        public static void GetSystemContext()
        {
            GetVersion();
            GetMachineCode();
        }

        public static void GetVersion()
        {
            // Version is the assembly version of the WPF resource assembly. InstalledVersion and
            // ProductType come from the uninstall registry entry under HKLM.
            SystemContext.Product.Version = Application.ResourceAssembly.GetName().Version.ToString();
            //卸载程序的 DisplayVersion 项为  产品版本
            var displayVersion = RegistryHelper.GetRegistryData(Registry.LocalMachine, RegistryHelper.BrainMap_Uninstall, "DisplayVersion");
            // InstalledVersion is set only when DisplayVersion exists and parses as a Version.
            // Otherwise the previous value is kept.
            if (!string.IsNullOrEmpty(displayVersion) && Version.TryParse(displayVersion, out Version version))
            {
                SystemContext.Product.InstalledVersion = version;
            }

            var type = RegistryHelper.GetRegistryData(Registry.LocalMachine, RegistryHelper.BrainMap_Uninstall, "ProductType");
            if (!string.IsNullOrEmpty(type))
            {
                SystemContext.Product.ProductType = type;
            }

        }

        /// <summary>
        /// 检查是否虚拟机
        /// </summary>
        public static bool CheckVirtualMachine()
        {
            // Lowercases the BIOS and disk identifiers and checks whether either contains any
            // marker in the list. For example, a disk id "VMware Virtual disk" contains "vmware",
            // so the method returns true. Any exception yields false.
            bool IsVirtual = false;
            try
            {
                var list = new List<string> { "vmware", "virtual", "hyper-v", "虚拟" };
                var bios = SecurityHelper.GetBIOSId().ToLower();
                var disk = SecurityHelper.GetDiskId().ToLower();
                foreach (var item in list)
                {
                    // IsVirtual is reassigned on each pass, and the loop breaks on the first hit
                    // so that a true result is kept.
                    IsVirtual = bios.IndexOf(item) > -1 || disk.IndexOf(item) > -1;
                    if (IsVirtual)
                    {
                        break;
                    }
                }
            }
            catch
            {

            }
            return IsVirtual;
        }

        public static string GetMachineCode()
        {
            // Also stores the code in SystemContext.MachineCode, where ExecutedDB reads it.
            var machineCode = SecurityHelper.GetMachineCode();
            SystemContext.MachineCode = machineCode;
            return machineCode;
        }

        /// <summary>
        /// Reads the whole activation file as UTF-8 text and hands it to SecurityHelper for
        /// decryption. A missing file or failed decryption is logged and returns null.
        /// </summary>
        public static ActivateInfoDto GetActivateInfo(string filePath)
        {
            var tmpCode = string.Empty;
            try
            {
                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    tmpCode = new StreamReader(fs, Encoding.UTF8).ReadToEnd();
                }
                return SecurityHelper.DecryptActivityCode(tmpCode);
            }
            catch (Exception ex)
            {
                ex.CatchAndLog("读取激活信息失败！" + ex.Message);
            }
            return null;
        }

        public static string GetSuperPassword(string machineCode)
        {
            return SecurityHelper.CreateSuperPassword(machineCode);
        }

        /// <summary>
        /// Matches on DisplayName, not ServiceName, with an exact, case-sensitive comparison. It
        /// returns the first match, or null when no service has that display name.
        /// </summary>
        public static ServiceController FindWindowsService(string serviceName)
        {
            ServiceController[] services = ServiceController.GetServices();
            foreach (ServiceController service in services)
            {
                if (service.DisplayName == serviceName)
                {
                    return service;
                }
            }
            return null;
        }
    }
}
