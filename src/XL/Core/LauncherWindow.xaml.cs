/*
 * Runs a launch inside a dialog. On load it fetches the asset index if needed, builds the launch
 * arguments, and downloads the files the verifier returns, giving each one a progress row. It then
 * signs the player in, extracts natives and starts Java. All input comes from Launcher's static
 * LaunchInfo, JsonInfo and Settings, which must be set before the window is shown, and Args
 * accumulates the command line across those steps. CanStart is the shared stop flag: the cancel
 * button, a declined login or a sign-in error clears it, and the launch step then closes the
 * window without starting the process.
 */
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using XL.Core.Authentication;
using XL.Core.Tools;

namespace XL.Core
{
    /// <summary>
    /// LauncherWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LauncherWindow : System.Windows.Window
    {
        #region 启动参数Window
        /// <summary>
        /// Command line for the Java process, built in steps: the converted launch arguments first,
        /// then what UserArguments appends. It starts null, and appending a string to null in C#
        /// yields just that string.
        /// </summary>
        private string Args;
        /// <summary>
        /// Lines for the crash dialog: the command line, then every stdout and stderr line. It is
        /// used under lock because the reader events and Process_Exited arrive on other threads.
        /// </summary>
        private List<string> output = new List<string>();
        /// <summary>
        /// Checked after the downloads and before Java starts. Button_Click, a declined login in
        /// UserArguments and the sign-in error handler clear it, and so does Launcher.Start when it
        /// closes this window after an exception.
        /// </summary>
        public bool CanStart = true;
        /// <summary>
        /// The last failed download. The sign-in step throws it, so the error window shows it and
        /// Java is not started.
        /// </summary>
        private Exception downloadError;
        public LauncherWindow()
        {
            // Cancel reads Launcher.process, so a new launch starts without the previous one's.
            Launcher.process = null;
            InitializeComponent();
            this.ShowActivated = true;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// Runs the launch in order: asset index, argument conversion and file check, parallel
        /// downloads, sign-in and natives, then the Java process. Each await resumes on the UI
        /// thread, so the steps stay sequential while the work itself runs on pool threads.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Both thread-pool bounds and the per-host HTTP connection limit take
            // DefaultConnectionLimit (32 by default), which ties the number of pool threads to the
            // number of concurrent downloads.
            ThreadPool.SetMinThreads(Launcher.Settings.DefaultConnectionLimit, Launcher.Settings.DefaultConnectionLimit);
            ThreadPool.SetMaxThreads(Launcher.Settings.DefaultConnectionLimit, Launcher.Settings.DefaultConnectionLimit);
            ServicePointManager.DefaultConnectionLimit = Launcher.Settings.DefaultConnectionLimit;

            var taskFactory = new TaskFactory();

            await taskFactory.StartNew(() =>
            {
                //主版本的资源json文件
                var assetsName = Launcher.JsonInfo.Assets;
                // For GamePath D:\mc and Assets 1.16 this is D:\mc\assets\indexes\1.16.json.
                var assetsIndex = Launcher.LaunchInfo.Game.GamePath + string.Format("\\assets\\indexes\\{0}.json", assetsName);
                var assetsIndexes = Launcher.LaunchInfo.Game.GamePath + string.Format("\\assets\\indexes\\");
                var url = "";
                // Mirror base URL chosen by DownloadSource; below, it replaces the host prefix of
                // the index URL.
                if (Launcher.Settings.DownloadSource == DownloadSource.BMCPAPI)
                {
                    url = "https://bmclapi2.bangbang93.com/";
                }
                else if (Launcher.Settings.DownloadSource == DownloadSource.Mcbbs)
                {
                    url = "https://download.mcbbs.net/";
                }

                // CreateDirectory also creates missing parent folders, so a game folder without an
                // assets folder works.
                if (!Directory.Exists(assetsIndexes))
                {
                    Directory.CreateDirectory(assetsIndexes);
                }

                ProgressBar progressBar = null;
                Label label = null;
                Grid grid = null;

                // The index URL comes from the version JSON's asset index entry; its host prefix
                // is swapped for the mirror unless DownloadSource.Mojang is selected.
                string jsonIndexUrl = Launcher.JsonInfo.AssetIndex["url"].ToString();
                if (Launcher.Settings.DownloadSource != DownloadSource.Mojang)
                {
                    jsonIndexUrl = jsonIndexUrl.Replace("https://launchermeta.mojang.com/", url);
                }
                // The index is downloaded when it is missing or when its byte length differs from
                // the size in the version JSON. A file of the right length is kept with no further
                // check.
                var isDown = false;
                if (!File.Exists(assetsIndex))
                {
                    isDown = true;
                }
                else if (new FileInfo(assetsIndex).Length != (int)Launcher.JsonInfo.AssetIndex["size"])
                {
                    isDown = true;
                }
                if (isDown)
                {
                    // The controls are created on the UI thread through Invoke, which blocks until
                    // done. That way progressBar, label and grid are set before DownloadFile uses
                    // them from this pool thread.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        progressBar = new ProgressBar();
                        progressBar.IsIndeterminate = true;
                        progressBar.Height = 4;
                        progressBar.VerticalAlignment = VerticalAlignment.Bottom;
                        label = new Label();
                        label.Margin = new Thickness(0, 0, 0, 4);
                        label.FontFamily = new System.Windows.Media.FontFamily("宋体");
                        label.Content = "连接中...";
                        grid = new Grid();
                        grid.Margin = new Thickness(0, 0, 0, 2);
                        grid.Children.Add(progressBar);
                        grid.Children.Add(label);
                        this.StackPanel.Children.Add(grid);
                    }));

                    // This task is awaited before the verification step, so the index download has
                    // finished when the file list is built.
                    this.DownloadFile(jsonIndexUrl, assetsIndex, progressBar, label, grid, System.IO.Path.GetFileName(assetsIndex));
                }
            });

            List<DownloadFile> downloadFiles = new List<DownloadFile>();

            //转换参数和验证文件
            await taskFactory.StartNew(() =>
            {
                // ToArguments output forms the start of Args; UserArguments appends the game and
                // player arguments after it.
                Args += LaunchCore.LaunchArguments.ToArguments();
                // Returns the files to fetch for the chosen source; an empty list skips the
                // download loop.
                downloadFiles = new LaunchCore.LaunchFileVerifier().Verifier(Launcher.Settings.DownloadSource);
            });

            List<Task> tasks = new List<Task>();
            //多线程开始下载文件
            foreach (var downloadFile in downloadFiles)
            {

                // One task per file. Each task captures its own downloadFile, because foreach
                // declares a fresh variable per iteration. The pool bounds set above limit how
                // many tasks run at once.
                tasks.Add(taskFactory.StartNew(() =>
                {
                    ProgressBar progressBar = null;
                    Label label = null;
                    Grid grid = null;
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        progressBar = new ProgressBar();
                        progressBar.IsIndeterminate = true;
                        progressBar.Height = 4;
                        progressBar.VerticalAlignment = VerticalAlignment.Bottom;
                        label = new Label();
                        label.Margin = new Thickness(0, 0, 0, 4);
                        label.FontFamily = new System.Windows.Media.FontFamily("宋体");
                        label.Content = "连接中...";
                        grid = new Grid();
                        grid.Margin = new Thickness(0, 0, 0, 2);
                        grid.Children.Add(progressBar);
                        grid.Children.Add(label);
                        this.StackPanel.Children.Add(grid);
                    }));

                    // A failing download logs to the console, removes its row and is kept in
                    // downloadError, so WhenAll still completes normally.
                    DownloadFile(downloadFile.Url, downloadFile.Path,progressBar, label,grid, downloadFile.Name);
                }));

            }

            // WhenAll waits for every download task. DownloadFile catches its own errors, so a
            // failure surfaces only through downloadError below.
            await Task.WhenAll(tasks.ToArray());
            // Cancel closed the window during the downloads: no sign-in, natives or Java.
            if (!CanStart) return;

            // Moves the step display on: the check row is removed, and the icons switch from the
            // download step to the sign-in step.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.StackPanel.Children.Remove(check);
                icon1.Kind = PackIconKind.UnfoldMore;
                icon2.Kind = PackIconKind.LoadingCircle;
            }));

            //用户参数
            try
            {
                // A failed download, or any exception from sign-in or extraction, clears CanStart
                // and shows the error window, so Java is not started.
                await Task.Run(() =>
                {
                    if (downloadError != null) throw downloadError;
                    UserArguments();
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        icon2.Kind = PackIconKind.UnfoldMore;
                        icon3.Kind = PackIconKind.LoadingCircle;
                    }));
                    // Natives are extracted only after UserArguments returns, and before the
                    // process is configured.
                    SomethingUseful.ZipExtract(Launcher.JsonInfo.natives);//提取本地库
                });
            }
            catch(Exception ex)
            {
                CanStart = false;
                try
                {
                    this.Close();
                }
                catch
                {

                }
                // The dialog is owned by this window's owner because this window has just been
                // closed.
                LaunchCore.Error error = new LaunchCore.Error();
                error.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                error.exceptions.Add(ex);
                error.Owner = this.Owner;
                error.ShowDialog();
            }
     

            await Task.Delay(1000);

            Launcher.process = new Process();
            Launcher.process.StartInfo.FileName = Launcher.LaunchInfo.Java.JavaPath;
            Launcher.process.StartInfo.Arguments = Args;       // 配置启动参数
            // Stdout and stderr are redirected so their lines can be collected into output;
            // redirection needs UseShellExecute set to false, as done below.
            Launcher.process.StartInfo.RedirectStandardOutput = true;
            Launcher.process.StartInfo.RedirectStandardError = true;
            // Without EnableRaisingEvents the Exited event is not raised.
            Launcher.process.EnableRaisingEvents = true;
            Launcher.process.StartInfo.UseShellExecute = false;
            // The game folder is the working directory, so relative paths the game uses resolve
            // there.
            Launcher.process.StartInfo.WorkingDirectory = Launcher.LaunchInfo.Game.GamePath;

            Launcher.process.OutputDataReceived += new DataReceivedEventHandler(Process_OutputDataReceived);
            Launcher.process.ErrorDataReceived += new DataReceivedEventHandler(Process_ErrorDataReceived);
            // CanStart is false after a cancel, a declined login or a sign-in error. In that case
            // the window just closes and the configured process is never started.
            if (CanStart)
            {

                // The command line goes in first, so the crash dialog shows how Java was started
                // above the game output.
                output.Add(Args);
                Launcher.process.Start();
                // The asynchronous reads may only begin after Start; from then on each line raises
                // the handlers below on a pool thread.
                Launcher.process.BeginErrorReadLine();
                Launcher.process.BeginOutputReadLine();
                Launcher.process.Exited += new EventHandler(Process_Exited);
                await Task.Run(() =>
                {
                    try
                    {
                        // WaitForInputIdle throws when the process has no message loop or has
                        // already exited. Either way the window then closes.
                        Launcher.process.WaitForInputIdle();
                    }
                    catch
                    {

                    }
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.Close();
                    }));
                    // AfterLaunchAction runs on the UI thread after this window has closed; a null
                    // action is skipped.
                    if (Launcher.Settings.AfterLaunchAction != null)
                        this.Dispatcher.Invoke(Launcher.Settings.AfterLaunchAction);
                });

            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// Both stream handlers append under the same lock that Process_Exited uses for its copy.
        /// The last event of each stream carries null Data, which is added as well.
        /// </summary>
        private void Process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            lock (output) output.Add(e.Data);
        }

        private void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            lock (output) output.Add(e.Data);
        }

        //下载文件
        public void DownloadFile(string URL, string filename,ProgressBar prog,Label label,Grid grid,string text)
        {
            // Writes the response to filename and shows progress on the given row, which is
            // removed on success and on failure. An exception inside the try is logged and kept in
            // downloadError instead of being thrown. Timeout is in milliseconds and covers getting
            // the response; stream reads fall under ReadWriteTimeout, which keeps its default.
            var req = (HttpWebRequest)HttpWebRequest.Create(URL);
            req.Timeout = 30000;
            try
            {
                // Connection reuse, 100-continue, Nagle's algorithm and proxy lookup are all
                // turned off for this request. A null Proxy means a direct connection, not the
                // system proxy.
                req.KeepAlive = false;
                req.ServicePoint.Expect100Continue = false;
                req.ServicePoint.UseNagleAlgorithm = false;
                req.AllowWriteStreamBuffering = false;
                req.Proxy = null;
                // The bar leaves its indeterminate state before the response arrives, so it sits
                // at 0 while connecting.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    prog.IsIndeterminate = false;
                }));

                using (System.Net.WebResponse response = req.GetResponse())
                {
                    // Size the server declares for the body; the percentage below divides by it.
                    long totalBytes = response.ContentLength;

                    using (Stream input = response.GetResponseStream())
                    using (var output = System.IO.File.Create(filename))
                    {
                        byte[] buffer = new byte[1024];
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            label.Content = text;
                        }));
                        try
                        {
                            float percent = 0;
                            long totalDownloadedByte = 0;
                            // Reads 1024-byte chunks until Read returns 0 at the end of the
                            // stream. Each pass writes the chunk already in hand, then reads the
                            // next one.
                            int bytesRead = input.Read(buffer, 0, buffer.Length);


                            while (bytesRead > 0)
                            {
                                totalDownloadedByte = bytesRead + totalDownloadedByte;
                                output.Write(buffer, 0, bytesRead);

                                bytesRead = input.Read(buffer, 0, buffer.Length);

                                // Invoke is synchronous, so the lambda reads the current byte
                                // count, and each chunk waits for one UI update. Example: 2048 of
                                // 524288 bytes gives 2048 / 524288 * 100 = 0.390625.
                                this.Dispatcher.Invoke(
                                 new Action(() =>
                                 {
                                     percent = ((float)totalDownloadedByte / totalBytes) * 100.0f;
                                     prog.Value = percent;
                                 }));
                            }
                        }
                        finally
                        {
                            // The finally removes the row and ends the request even when writing
                            // fails partway.
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                this.StackPanel.Children.Remove(grid);
                            }));
                            // Abort and the explicit Close calls end the request and streams here;
                            // the using blocks then dispose them again.
                            req.Abort();
                            response.Close();
                            if (output != null) output.Close();
                            if (input != null) input.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached for failures before or during the transfer, including a timeout in
                // GetResponse. When the response never came, the inner finally did not run, so the
                // row is removed here.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.StackPanel.Children.Remove(grid);
                }));
                Console.WriteLine(ex.Message);
                downloadError = ex;
                req.Abort();
            }
        }

        //取消按钮点击事件
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // No process yet means the launch is still in its download or sign-in steps. Clearing
            // CanStart makes Window_Loaded stop at its next check.
            if(Launcher.process == null)
            {
                CanStart = false;
            }
            else
            {
                // A running game is killed; kill is set first so Process_Exited does not treat
                // that exit as a crash.
                if (!Launcher.process.HasExited)
                {
                    kill = true;
                    Launcher.process.Kill();
                }
            }

            this.Close();
        }
        bool kill = false;
        /// <summary>
        /// Raised on a pool thread, so the dialog is built on the UI thread through BeginInvoke.
        /// Any nonzero exit code opens it, unless the exit came from the cancel button.
        /// </summary>
        public void Process_Exited(Object sender, EventArgs e)
        {
            // The process that exited, even when a later launch has replaced Launcher.process.
            var process = (Process)sender;
            if (!kill)
            {
                if (process.ExitCode != 0)
                {
                    this.Dispatcher.BeginInvoke(new Action(()=> 
                    {
                        LaunchCore.ErrorExit errorExit = new LaunchCore.ErrorExit();
                        // Owner is taken from this window's owner, since this window is closed
                        // once the game is running.
                        errorExit.Owner = this.Owner;
                        // Copied under lock because the stream handlers may still be appending.
                        lock (output) errorExit.Args = output.ToArray();
                        errorExit.Show();
                    }), null);
                }
            }
            // Dispose releases the process, so ExitCode has to be read before this line.
            process.Dispose();
        }
        #endregion

        /// <summary>
        /// Fills in the player's identity according to the login mode and substitutes it into the
        /// game arguments. It then appends those arguments to Args, with the demo, fullscreen and
        /// server options. It runs on a pool thread, so any window goes through the Dispatcher. It
        /// throws when the data a mode needs is missing.
        /// </summary>
        public void UserArguments()
        {
            string userType = "";
            // Authenticate signs in with the login name and password. Its result is copied only
            // when the reported user type is "Mojang"; any other type goes on to the login window
            // below.
            if (Launcher.LaunchInfo.Player.Mode == Player.Authentication.Authenticate)
            {
                if ((Launcher.LaunchInfo.Player.LoginName != null) && (Launcher.LaunchInfo.Player.Password != null))
                {
                    var yggdrasil = new YggdrasilAuthenticator(Launcher.LaunchInfo.Player.LoginName, Launcher.LaunchInfo.Player.Password);
                    yggdrasil.Authenticate();
                    JObject yggdrasilResult = yggdrasil.GetResult();
                    if (yggdrasil.GetUserType() == "Mojang")
                    {
                        Launcher.LaunchInfo.Player.Name = (string)yggdrasilResult["selectedProfile"]["name"];
                        Launcher.LaunchInfo.Player.UUID = (string)yggdrasilResult["selectedProfile"]["id"];
                        Launcher.LaunchInfo.Player.AccessToken = (string)yggdrasilResult["accessToken"];
                        Launcher.LaunchInfo.Player.ClientToken = (string)yggdrasilResult["clientToken"];
                        Launcher.JsonInfo.Arguments.Game = Launcher.JsonInfo.Arguments.Game.Replace("${user_type}", yggdrasil.GetUserType());
                    }
                    userType = yggdrasil.GetUserType();
                }
                else
                {
                    throw new Exception("无法生成用户登录信息参数");
                }
                
            }
            else if (Launcher.LaunchInfo.Player.Mode == Player.Authentication.Validate)
            {
                // Validate checks the stored tokens and keeps the player's current Name and UUID;
                // only the user type is substituted.
                var yggdrasil = new YggdrasilAuthenticator(XL.Core.Authentication.Authentication.Validate,Launcher.LaunchInfo.Player.AccessToken,Launcher.LaunchInfo.Player.ClientToken);
                yggdrasil.Authenticate();
                Launcher.JsonInfo.Arguments.Game = Launcher.JsonInfo.Arguments.Game.Replace("${user_type}", yggdrasil.GetUserType());
                userType = yggdrasil.GetUserType();
            }
            // Offline takes its name, id and token from OfflineAuthenticator, which is given the
            // name already set.
            if (Launcher.LaunchInfo.Player.Mode == Player.Authentication.Offline)
            {
                if (Launcher.LaunchInfo.Player.Name != null)
                {
                    var offline = new OfflineAuthenticator(Launcher.LaunchInfo.Player.Name);
                    offline.Authenticate();
                    JObject offlineResult = offline.GetResult();
                    Launcher.LaunchInfo.Player.Name = (string)offlineResult["selectedProfile"]["name"];
                    Launcher.LaunchInfo.Player.UUID = (string)offlineResult["selectedProfile"]["id"];
                    Launcher.LaunchInfo.Player.AccessToken = (string)offlineResult["accessToken"];
                    Launcher.JsonInfo.Arguments.Game = Launcher.JsonInfo.Arguments.Game.Replace("${user_type}", offline.GetUserType());
                    userType = offline.GetUserType();
                }
                else
                {
                    throw new Exception("无法生成用户登录信息参数");
                }
            }

            // Every mode other than Offline reaches the login window unless its user type came
            // back as "Mojang".
            if (Launcher.LaunchInfo.Player.Mode != Player.Authentication.Offline&&(userType != "Mojang"))  
            {
                // LoginName must be non-empty here; it is passed to the window as the email.
                if(Launcher.LaunchInfo.Player.LoginName.Length>0)
                {
                    AuthenticatorWindow authenticatorWindow = null;
                    // The login window is modal on the UI thread while this window is hidden.
                    // Invoke blocks this pool thread until it closes, so authenticatorWindow is
                    // set when read below.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        authenticatorWindow = new AuthenticatorWindow();
                        authenticatorWindow.email = Launcher.LaunchInfo.Player.LoginName;
                        authenticatorWindow.Owner = this;
                        this.Visibility = Visibility.Hidden;
                        authenticatorWindow.ShowDialog();
                        this.Visibility = Visibility.Visible;
                    }));

                    if (authenticatorWindow.IsLogined)
                    {
                        JObject result = authenticatorWindow.Result;
                        Launcher.LaunchInfo.Player.Name = (string)result["selectedProfile"]["name"];
                        Launcher.LaunchInfo.Player.UUID = (string)result["selectedProfile"]["id"];
                        Launcher.LaunchInfo.Player.AccessToken = (string)result["accessToken"];
                        Launcher.LaunchInfo.Player.ClientToken = (string)result["clientToken"];
                        Launcher.JsonInfo.Arguments.Game = Launcher.JsonInfo.Arguments.Game.Replace("${user_type}", authenticatorWindow.UserType);
                    }
                    else
                    {
                        // A declined or failed login closes this window and clears CanStart
                        // without throwing, so the sequence goes on but Java is not started.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            this.Close();
                            CanStart = false;
                            authenticatorWindow.Close();
                        }));
                    }
                }
                else
                {
                    throw new Exception("无法生成用户登录信息参数");
                }

            }
            // The placeholders are replaced in place on the shared JsonInfo, so a second run finds
            // none left. Values are quoted in case they contain whitespace or quotes.
            Launcher.JsonInfo.Arguments.Game = Launcher.JsonInfo.Arguments.Game.Replace("${auth_player_name}", QuoteArgument(Launcher.LaunchInfo.Player.Name)).Replace("${auth_uuid}", QuoteArgument(Launcher.LaunchInfo.Player.UUID)).Replace("${auth_access_token}", QuoteArgument(Launcher.LaunchInfo.Player.AccessToken));

            // The game arguments follow the launch arguments from Window_Loaded, separated by a
            // space.
            Args = Args + " " + Launcher.JsonInfo.Arguments.Game;

            if (Launcher.LaunchInfo.Game.IsDemo)
                Args = Args + " --demo";

            if (Launcher.LaunchInfo.Game.IsFullScreen)
                Args = Args + " --fullscreen";

            if ((Launcher.LaunchInfo.Game.ServerIP != null)&& (Launcher.LaunchInfo.Game.ServerIP.Length > 0))
            {
                // host:25570 becomes --server host --port 25570. With more than one colon only the
                // first two pieces are used, and without a colon the port is 25565.
                if (Launcher.LaunchInfo.Game.ServerIP.Contains(":"))
                    Args = Args + string.Format(" --server {0} --port {1}", QuoteArgument(Launcher.LaunchInfo.Game.ServerIP.Split(':')[0]), QuoteArgument(Launcher.LaunchInfo.Game.ServerIP.Split(':')[1]));
                else
                    Args = Args + string.Format(" --server {0} --port {1}", QuoteArgument(Launcher.LaunchInfo.Game.ServerIP), "25565");
            }
        }

        /// <summary>
        /// Quotes a value for a Windows command line so it parses back as a single argument; a
        /// value with no whitespace or quote is returned as is. Backslashes matter only before a
        /// quote or the closing quote, where they are doubled, and a quote gets one extra
        /// backslash. Example: say "hi" becomes "say \"hi\"".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value) || value.IndexOfAny(new[] { ' ', '\t', '\n', '\v', '"' }) < 0)
                return value;
            var sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value)
            {
                // Backslashes are held back until the next character shows whether they come
                // before a quote.
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                    sb.Append('\\', backslashes * 2 + 1);
                else
                    sb.Append('\\', backslashes);
                sb.Append(c);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so the closing quote stays a quote: a b\ becomes "a
            // b\\".
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
    }
}
