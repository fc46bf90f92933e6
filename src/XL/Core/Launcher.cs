/*
 * Holds the launch configuration in static properties and shows LauncherWindow to carry out the
 * launch. A constructor validates the LaunchInfo and loads the version JSON. A failure there is
 * stored in error and leaves JsonInfo null, so Start shows the error window instead of the
 * launcher. LaunchInfo, JsonInfo, Settings and process are static, so the newest Launcher replaces
 * them and LauncherWindow reads them from there; only one launch configuration exists at a time.
 */
using System;
using System.Windows;
using System.Diagnostics;
using XL.Core.LaunchCore;
using XL.Core.Tools;

namespace XL.Core
{
    public class Launcher
    {
        
        /// <summary>
        /// Game process, assigned by LauncherWindow and read by its cancel button.
        /// </summary>
        public static Process process { get; set; }
        /// <summary>
        /// Error window that collects exceptions from the constructor and from Start, then shows
        /// them.
        /// </summary>
        public Error error;

        public static LaunchInfo LaunchInfo { get; set; }

        public static LaunchCore.JsonInfo JsonInfo { get; set; }
        public Launcher(LaunchInfo launchInfo)
        {
            error = new Error();
            LaunchInfo = launchInfo;
            // Default settings: 32 connections, the BMCPAPI source and no after-launch action.
            Settings = new XMCLSettings();

            try
            {
                launchInfo.Checker();
                // For GamePath D:\mc and version 1.12.2 this is D:\mc\versions\1.12.2\1.12.2.json.
                // It is not reached when Checker throws.
                JsonInfo = new LaunchCore.JsonInfo(LaunchInfo.Game.GamePath + String.Format("\\versions\\{0}" + "\\{1}.json", LaunchInfo.Game.Selected_Version, LaunchInfo.Game.Selected_Version));
            }
            catch (Exception e)
            {
                error.exceptions.Add(e);
                JsonInfo = null;
            }
        }
        public Launcher(LaunchInfo launchInfo,XMCLSettings settings)
        {
            error = new Error();
            LaunchInfo = launchInfo;
            Settings = settings;
            try
            {
                launchInfo.Checker();
                JsonInfo = new LaunchCore.JsonInfo(LaunchInfo.Game.GamePath + String.Format("\\versions\\{0}" + "\\{1}.json", LaunchInfo.Game.Selected_Version, LaunchInfo.Game.Selected_Version));
            }
            catch (Exception e)
            {
                error.exceptions.Add(e);
                JsonInfo = null;
            }
        }

        public void Start()
        {
            Start(null);
        }
        /// <summary>
        /// ShowDialog blocks until the launcher window closes, which happens after the game starts
        /// or after the launch stops.
        /// </summary>
        public void Start(System.Windows.Window LauncherWindowOwner)
        {
            LauncherWindow launcher = null;
            try
            {
                if (JsonInfo == null)
                    throw new Exception("未能成功初始化核心");

                launcher = new LauncherWindow();
                launcher.Owner = LauncherWindowOwner;
                launcher.ShowDialog();
            }
            catch (Exception e)
            {
                // launcher is still null when the exception came before it was created; the empty
                // catch absorbs the failure of these two calls in that case.
                try
                {
                    launcher.CanStart = false;
                    launcher.Close();
                }
                catch
                {

                }
                error.exceptions.Add(e);
                error.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                error.Owner = LauncherWindowOwner;
                error.ShowDialog();
            }
        }

        /// <summary>
        /// Shared with LauncherWindow; each constructor overwrites it.
        /// </summary>
        static public XMCLSettings Settings { get; set; }
    }
    /// <summary>
    /// Download and post-launch options that LauncherWindow reads through Launcher.Settings.
    /// </summary>
    public class XMCLSettings//设置
    {
        public XMCLSettings()
        {
            DefaultConnectionLimit = 32;//默认32
            DownloadSource = DownloadSource.BMCPAPI;//默认BMCPAPI
        }
        /// <summary>
        /// 并发数
        /// </summary>
        public int DefaultConnectionLimit { get; set; }

        /// <summary>
        /// 下载源
        /// </summary>
        public DownloadSource DownloadSource { get; set; }

        /// <summary>
        /// 启动游戏后进行的操作
        /// </summary>
        public Action AfterLaunchAction { get; set; }
    }
}
