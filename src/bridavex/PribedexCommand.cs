/*
 * Exposes license sign-in, license checks and update launching over a local runtime, both to
 * managed callers and, through the DllExport wrappers, to native callers that pass string pointers
 * and receive integers or allocated strings. Most entry points first make sure the cached
 * RuntimeInfo.ScanResult is successful, rerunning CheckPribedex when it is not; that method may
 * start the runtime, wait for it, or offer to install or update it. They then run
 * CommandUtil.CheckSignature before doing their work through CommandUtil. Successful logins keep
 * the license token in the static Token and may start a watchdog that closes or kills this process
 * once the token stops validating. GetLicense and CheckTrial fill static License and TrialData
 * objects, and the parameterless native getters read those objects, so the getters depend on those
 * calls coming first.
 */
using RGiesecke.DllExport;
using Pribedex;
using bridavex.Command;
using bridavex.Command.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using updater.Windows;

namespace bridavex
{
    /// <summary>
    /// Every field below is static, so it is shared by all callers in the process, including the
    /// watchdog and KillProcess background tasks. A value written by one entry point is seen by
    /// every later call: Token, License, TrialData and the RuntimeInfo caches all work this way.
    /// </summary>
    public static class PribedexCommand
    {

        #region 変数
        /// <summary>
        /// アクセストークン
        /// </summary>
        static string Token = "";
        /// <summary>
        /// Holds the last license snapshot built by GetLicense. Each GetLicense call replaces it
        /// with a fresh instance, and the GetLicense* native getters read it. The getters therefore
        /// return whatever the latest call left, which is an empty object when that call failed.
        /// </summary>
        static License License = new License();
        /// <summary>
        /// Holds the last trial check built by CheckTrial. Each call resets it to a new instance
        /// and fills it only when validation succeeds, so GetTrialNumber, GetTrialTermUnit and
        /// GetTrialTermDate report the defaults of a new TrialData after a failed check.
        /// </summary>
        static TrialData TrialData = new TrialData();
        /// <summary>
        /// StartWatchdog sets this once and nothing clears it, so at most one watchdog task is
        /// started per process, however many logins ask for auto logout.
        /// </summary>
        private static bool WatchStarted = false;
        /// <summary>
        /// Set to true at the start of every CheckPribedex run, and back to false only when the
        /// scan reports a signature error. Ping reads it right after a failed check so that it can
        /// skip the install handling in that case.
        /// </summary>
        private static bool SignatureFlag = false;

        /// <summary>
        /// ログオン・認証のエラー発生時にメッセージボックスを表示するかどうか
        /// </summary>
        public static bool ShowLoginErrorMessage { get; set; } = false;
        #endregion 変数

        #region 外部定義変数
        /// <summary>
        /// ウィンドウ閉じる
        /// </summary>
        static uint WM_CLOSE = 0x0010;
        #endregion 外部定義変数
        #region 外部定義関数
        /// <summary>
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="Msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        
        /// <summary>
        /// KillProcess uses this to bring the main window forward just before sending it WM_CLOSE.
        /// </summary>
        [DllImport("User32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);
        #endregion 外部定義関数

        /// <summary>
        /// Device key from the last stored runtime scan, passed to the CommandUtil calls that take
        /// a device argument. Until a scan with a key has been stored it is an empty string rather
        /// than null, so callers always receive a string.
        /// </summary>
        public static string DeviceKey
        {
            get
            {
                if (RuntimeInfo.ScanResult != null && RuntimeInfo.ScanResult.DeviceKey != null)
                {
                    return RuntimeInfo.ScanResult.DeviceKey;
                }
                return string.Empty;
            }
        }

        #region B-riteの初期化
        /// <summary>
        /// Scans the machine-wide Uninstall registry key for a subkey whose DisplayName equals
        /// appName under C# string equality, which is ordinal and case-sensitive. It returns that
        /// subkey's InstallLocation as text. It returns null when the Uninstall key cannot be
        /// opened or no entry matches. Both keys are opened read-only and are disposed by the using
        /// declarations when the method exits.
        /// </summary>
        static string FindServiceInstall(string appName)
        {
            string UninstKey = @"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
            using Microsoft.Win32.RegistryKey parent = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(UninstKey, false);
            if (parent == null)
            {
                return null;
            }

            // Subkey names are collected once up front. Each subkey is then reopened by its full
            // path from LocalMachine rather than through the parent key.
            string[] nameArr = parent.GetSubKeyNames();
            foreach (string tmpKey in nameArr)
            {
                using Microsoft.Win32.RegistryKey sub = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(UninstKey + "\\" + tmpKey, false);
                // Entries without a DisplayName value are skipped rather than compared, so
                // software without a display name never matches.
                if (sub.GetValue("DisplayName") != null && sub.GetValue("DisplayName").ToString() == appName)
                {
                    // Returns on the first match, so when several entries share the name,
                    // InstallLocation comes from whichever one GetSubKeyNames listed first.
                    return sub.GetValue("InstallLocation").ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// B-rite Runtimeの状態を確認する
        /// </summary>
        /// <returns></returns>
        static bool CheckPribedex(bool isInstall = false, string serverUrl = "")
        {
            string user = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            // Reset before scanning so that a signature error from an earlier call does not
            // persist. Only the signature-error branch below sets it back to false.
            SignatureFlag = true;
            Pribedex.SdkLog.WriteInfo("CheckPribedex 1:");
            // The first scan passes RuntimeInfo.RequiredRuntimeVersion and stores its result in
            // the shared RuntimeInfo.ScanResult, which other entry points consult before deciding
            // whether to call this method again. The status then picks one of five paths. Success
            // returns at once. A runtime error starts the tray and console processes and polls. A
            // compatibility error handles an update. A signature error fails. Any other status
            // falls through to the install-location search at the end.
            RuntimeInfo.ScanResult = CommandUtil.ScanRuntime(user, RuntimeInfo.RequiredRuntimeVersion);
            if (RuntimeInfo.ScanResult.Status == CommandStatus.Succeed)
            {
                // 呼び出し成功
                return true;
            }
            else if (RuntimeInfo.ScanResult.Status == CommandStatus.PribedexError)
            {
                #region トレイとブラウザを起こす
                // トレイを起こす
                if (!RuntimeInfo.ScanResult.IsActiveAgent && File.Exists(RuntimeInfo.ScanResult.AgentPath))
                {
                    // The tray process is launched only when the scan marks it inactive and its
                    // executable exists, so a helper that is already running is not started a
                    // second time.
                    Util.StartProcess(RuntimeInfo.ScanResult.AgentPath, string.Empty, false);
                }

                // ブラウザを起こす
                if (!RuntimeInfo.ScanResult.IsActiveConsole && File.Exists(RuntimeInfo.ScanResult.ConsolePath))
                {
                    // The console follows the same rule. If its executable is missing it is
                    // silently skipped, and the polling below can then run out of tries.
                    Util.StartProcess(RuntimeInfo.ScanResult.ConsolePath, string.Empty, false);
                }
                #endregion トレイとブラウザを起こす

                // トレイ、ブラウザがアクティブになる前に再チェックしているので
                // 起動完了する時間を少しまつ
                Thread.Sleep(1000);

                #region 30秒待ってもトレイ、ブラウザがアクティブにならない場合は異常
                // Polling budget: tryCount rises by one per pass, and the exit check fires when it
                // exceeds retryCount, giving at most 10 rescans one second apart. Passes 1 to 10
                // each sleep and rescan. On pass 11, 11 > 10 sets PribedexConnectionError and
                // returns false. Counting the 1-second sleep above, the wait totals about 11
                // seconds of sleeping plus the scan time.
                int retryCount = 10;
                int tryCount = 0;
                do
                {
                    tryCount++;
                    if (retryCount < tryCount)
                    {
                        // The status is written into the scan object currently stored in
                        // RuntimeInfo.ScanResult. Callers that return ScanResult.Status therefore
                        // report a connection error rather than the last scan's own status.
                        RuntimeInfo.ScanResult.Status = CommandStatus.PribedexConnectionError;
                        return false;
                    }
                    Thread.Sleep(1000);
                    // Rescans pass null instead of the required version. The loop exits as soon as
                    // a rescan reports Succeed.
                    RuntimeInfo.ScanResult = CommandUtil.ScanRuntime(user, null);
                } while (RuntimeInfo.ScanResult.Status != CommandStatus.Succeed);
                #endregion 30秒待ってもトレイ、ブラウザがアクティブにならない場合は異常

                // This line is reached only when the loop ended on Succeed, so it evaluates to
                // true.
                return RuntimeInfo.ScanResult.Status == CommandStatus.Succeed;
            }
            else if (RuntimeInfo.ScanResult.Status == CommandStatus.PribedexCompatibilityError)
            {
                // 最新起動アプリケーションの起動情報からアップデート
                if (isInstall && !string.IsNullOrEmpty(serverUrl))
                {
                    // ランタイムの最新情報を取得
                    ResulttLatestVersion latestRuntime = GetLatestVersion(RuntimeInfo.RuntimeAppId, serverUrl);
                    // A failed ping or version query ends with a stop dialog and false, without
                    // downloading anything.
                    if(latestRuntime.Status != ApiStatus.Succeed)
                    {
                        System.Windows.Forms.MessageBox.Show("ネットワーク接続に失敗したため、B-riteがダウンロードできませんでした。\n" +
                                    "B-riteをアップデートするか、ネットワーク環境をご確認の上、もう一度アプリケーションを起動してください。", "確認", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                        return false;
                    }
                    // The update is started after an information dialog, yet this branch still
                    // returns false below. The calling entry point therefore fails for this run,
                    // and the dialog asks the user to start the application again.
                    System.Windows.Forms.MessageBox.Show("B-riteが古いバージョンの為、アップデートします。" +
                                    "\nアップデート完了後に、もう一度アプリケーションを起動してください。", "確認", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    Install(latestRuntime);
                }
                // ブラウザ準備されていない場合
                else if (isInstall && System.Windows.Forms.MessageBox.Show("B-riteが古いバージョンの為、アップデートして下さい。" +
                                    "B-riteのWebサイトを開きます。", "確認", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Information) == System.Windows.Forms.DialogResult.Yes)
                {
                    System.Diagnostics.Process.Start("https://www.runtime-portal.example/");
                }
                // Every compatibility-error path returns false, whether an update was started, the
                // page was opened or nothing was done.
                return false;
            } else if (RuntimeInfo.ScanResult.Status == CommandStatus.PribedexSignatureError)
            {
                //署名検証エラー
                SignatureFlag = false;
                // After the flag is cleared, the method returns false without changing the scan
                // status. Callers therefore see PribedexSignatureError in RuntimeInfo.ScanResult,
                // and Ping uses the cleared flag to stop before any install handling.
                return false;
            }

            // Reached for any status not handled above. The runtime may be missing, or it may be
            // installed with its service not running.
            Pribedex.SdkLog.WriteInfo("CheckPribedex 2:");
            #region 失敗した場合で、PribedexRuntimeインストールチェック
                // インストールされてない場合
                // インストールされていて、サービス停止でブラウザ、トレイアイコンが準備されていない可能性もある。
            string runtimeStartPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), "B-rite Runtime 3.lnk");
            Pribedex.SdkLog.WriteInfo("CheckPribedex 3:");
            // The first choice is the all-users Start-menu shortcut in CommonPrograms. When that
            // shortcut does not exist, the registry install location is tried next. When the
            // location is also missing, the runtime is treated as not installed.
            if (!File.Exists(runtimeStartPath))
            {
                // インストールフォルダを取得する。
                string installFolder = FindServiceInstall("B-rite Runtime3");
                // Not installed: the status becomes PribedexNotFound. CheckInstall then repeats
                // the registry lookup and, depending on isInstall and serverUrl, downloads an
                // installer, offers the web page or does nothing. This method returns false in
                // every case. When a folder is found, the manual_start.bat inside it replaces the
                // shortcut as the thing to launch.
                if (string.IsNullOrEmpty(installFolder))
                {
                    // 起動に失敗した場合
                    RuntimeInfo.ScanResult.Status = CommandStatus.PribedexNotFound;
                    CheckInstall(serverUrl, isInstall);
                    return false;
                }
                else
                {
                    // サービスが停止されている可能性があるので、手動起動スクリプトを起動する。
                    runtimeStartPath = Path.Combine(installFolder, "manual_start.bat");
                }
            }
            Pribedex.SdkLog.WriteInfo("CheckPribedex 4:");
            #region 手動でサービスを起動する
            // The launch returns without waiting for the runtime to become ready, which is why
            // readiness is detected by polling below.
            System.Diagnostics.Process.Start(runtimeStartPath);
            // 起動コマンド実行後からＢ－ｒｉｔｅランタイムが起動するまで少し時間がある。
            #endregion 手動でサービスを起動する

            #region 30秒待ってもトレイ、ブラウザがアクティブにならない場合は異常
            int retryC = 10;
            // Same budget as the earlier loop: at most 10 rescans one second apart, then
            // PribedexConnectionError and false. Unlike that loop there is no extra initial sleep,
            // so the first rescan happens after one second.
            int tryC = 0;
            do
            {
                tryC++;
                if (retryC < tryC)
                {
                    RuntimeInfo.ScanResult.Status = CommandStatus.PribedexConnectionError;
                    return false;
                }
                Thread.Sleep(1000);
                RuntimeInfo.ScanResult = CommandUtil.ScanRuntime(user, null);
            } while (RuntimeInfo.ScanResult.Status != CommandStatus.Succeed);
            #endregion 30秒待ってもトレイ、ブラウザがアクティブにならない場合は異常
            Pribedex.SdkLog.WriteInfo("CheckPribedex 5:");
            // Returns true only after a rescan reported Succeed. RuntimeInfo.ScanResult then holds
            // that successful result, and later entry points skip this method.
            return true;
            #endregion 失敗した場合で、PribedexRuntimeインストールチェック
        }

        /// <summary>
        /// Decides whether the runtime is installed from the registry alone. It returns true when
        /// an install location is registered, and otherwise returns false, possibly after acting.
        /// With isInstall and a server URL it fetches the latest runtime and runs Install. With
        /// isInstall but no URL it offers the web page. With isInstall false it only returns false
        /// and shows no dialog.
        /// </summary>
        static bool CheckInstall(string serverUrl, bool isInstall)
        {
            // インストールフォルダを取得する。
            string installFolder = FindServiceInstall("B-rite Runtime3");
            // An empty InstallLocation value is treated the same as having no entry.
            if (string.IsNullOrEmpty(installFolder))
            {
                if (isInstall && !string.IsNullOrEmpty(serverUrl))
                {
                    // ランタイムの最新情報を取得
                    ResulttLatestVersion latestRuntime = GetLatestVersion(RuntimeInfo.RuntimeAppId, serverUrl);
                    // Mirrors the compatibility branch of CheckPribedex, with installation wording
                    // in the dialogs. A ping or version-query failure stops before any download.
                    if (latestRuntime.Status != ApiStatus.Succeed)
                    {
                        System.Windows.Forms.MessageBox.Show("ネットワーク接続に失敗したため、B-riteがダウンロードできませんでした。\n" +
                                    "B-riteをインストールするか、ネットワーク環境をご確認の上、もう一度アプリケーションを起動してください。", "確認", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                        return false;
                    }
                    System.Windows.Forms.MessageBox.Show("アプリケーションの初期設定として、B-riteをインストールします。" +
                                    "\nインストール完了後に、もう一度アプリケーションを起動してください。", "確認", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    // Install returns once the download window closes and the setup batch has been
                    // launched. It does not wait for setup to finish, so false is still returned
                    // below.
                    Install(latestRuntime);
                }
                // ブラウザ準備されていない場合
                else if (isInstall && System.Windows.Forms.MessageBox.Show("B-riteをインストールして下さい。" +
                                    "B-riteのWebサイトを開きます。", "確認", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Information) == System.Windows.Forms.DialogResult.Yes)
                {
                    System.Diagnostics.Process.Start("https://www.runtime-portal.example/");
                }
                return false;
            }
            // Ping ignores this result. CheckPribedex calls this method only after its own lookup
            // found no install folder, so there the same lookup normally fails again and false is
            // returned.
            return true;
        }

        /// <summary>
        /// 最新起動アプリケーションの情報をインスタンスに格納する。
        /// </summary>
        /// <param name="appId"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        static ResulttLatestVersion GetLatestVersion(string appId, string serverUrl)
        {
            // Pings the server first, so an unreachable server yields a result with
            // ApiStatus.Failed without attempting the version request. Callers check only Status
            // before reading DownloadPath and SetupFilePath.
            if (!WebApi.Ping(serverUrl))
            {
                return new ResulttLatestVersion() { Status = ApiStatus.Failed };
            }
            // ランタイムの最新情報を取得
            return WebApi.GetLatestVersion(appId, serverUrl);
        }


        /// <summary>
        /// 指定ランタイム情報から最新版をダウンロードする
        /// </summary>
        /// <param name="runtime"></param>
        static void Install(ResulttLatestVersion runtime)
        {
            // Downloads the runtime into a fresh temp folder through a modal window, then runs its
            // setup from a self-deleting batch file. The folder name is a new GUID, regenerated
            // while a directory with that name already exists, so leftovers from an earlier run
            // are never reused.
            string tmpDir = Path.GetTempPath();
            string tmpFolderName = Guid.NewGuid().ToString();
            while (Directory.Exists(Path.Combine(tmpDir, tmpFolderName)))
            {
                tmpFolderName = Guid.NewGuid().ToString();
            }

            PreparationUpdateWindow preparationUpdateWindow = new PreparationUpdateWindow(
                runtime.DownloadPath, Path.Combine(tmpDir, tmpFolderName));
            // Any dialog result other than true ends the method here, and nothing is run.
            if (preparationUpdateWindow.ShowDialog() != true)
            {
                return;
            }

            // SetupFilePath from the server is combined with the download folder. If that path
            // were rooted, Path.Combine would return it unchanged and the download folder would be
            // ignored.
            string setupFilePath = Path.Combine(Path.Combine(tmpDir, tmpFolderName), runtime.SetupFilePath);
            // The batch file sits directly in the temp directory rather than in the download
            // folder, so it survives the rmdir step it runs. Its GUID name is regenerated while a
            // file with that name exists.
            string tmpFileName = Guid.NewGuid().ToString() + ".bat";
            while (File.Exists(Path.Combine(tmpDir, tmpFileName)))
            {
                tmpFileName = Guid.NewGuid().ToString() + ".bat";
            }

            string tmpPath = Path.Combine(tmpDir, tmpFileName);

            // Shift_JIS is tried first, and Encoding.Default is used if GetEncoding throws. Every
            // line below is written with the same encoding, so the whole file uses one code page.
            Encoding encoding = null;
            try
            {
                encoding = Encoding.GetEncoding("Shift_JIS");
            }
            catch
            {
                encoding = Encoding.Default;
            }

            // WriteAllText creates the file or overwrites it. Every later line is appended, and
            // each ends with a newline.
            File.WriteAllText(tmpPath, "@echo off" + Environment.NewLine, encoding);
            // Relaunch guard: when the script is started by its plain path, %~0 differs from the
            // "%~dp0.\%~nx0" form. In that case it restarts itself minimized through cmd /c using
            // that form, and the first instance jumps to :eof. In the restarted copy the two forms
            // match, so execution continues. The visible effect is that setup runs from a
            // minimized console.
            File.AppendAllText(tmpPath, "@if not \"%~0\"==\"%~dp0.\\%~nx0\" start /min cmd /c,\"%~dp0.\\%~nx0\" %* & goto :eof" + Environment.NewLine + Environment.NewLine, encoding);
            // call runs the setup file and comes back to this script when it ends, so the cleanup
            // lines run only after setup.
            File.AppendAllText(tmpPath, "call \"" + setupFilePath + "\"" + Environment.NewLine, encoding);
            // Quietly and recursively removes the directory that contains the setup file. When
            // SetupFilePath has no subfolder, that directory is the whole GUID download folder.
            File.AppendAllText(tmpPath, @"rmdir /s /q """ + Path.GetDirectoryName(setupFilePath) + @"""" + Environment.NewLine, encoding);
            // As the last step, the batch deletes itself through %~f0, which expands to its own
            // full path.
            File.AppendAllText(tmpPath, @"del ""%~f0"" " + Environment.NewLine, encoding);

            // UseShellExecute true lets the shell open the .bat file with its associated handler.
            var process_info = new System.Diagnostics.ProcessStartInfo(tmpPath)
            {
                UseShellExecute = true
            };

            // The started Process object is not kept and nothing waits on it, so Install returns
            // as soon as the batch is launched.
            new System.Diagnostics.Process() { StartInfo = process_info }.Start();
        }
        #endregion B-riteの初期化
        #region ライセンス保持プロセスの監視

        /// <summary>
        /// ライセンス保持プロセスの監視を開始する
        /// </summary>
        /// <param name="token"></param>
        private static void StartWatchdog(string token)
        {
            // Only the first call in a process does anything; later calls return at once even when
            // they pass a different token. The watchdog reads the shared Token field on every
            // tick, not this argument.
            if (WatchStarted)
            {
                return;
            }
            WatchStarted = true;
            // Later logins also write Token directly, so the running watchdog follows the most
            // recent token.
            Token = token;

            // 初期起動を待ってから、ウォッチする
            Task.Run(() =>
            {
                // The 5-second delay runs on a thread-pool thread, so the login call that started
                // the watchdog returns immediately. The timer is given 1000 and the Watchdog
                // method as its callback, and nothing in this code stops it.
                Thread.Sleep(5 * 1000);
                WatchdogTimer watchdog = new WatchdogTimer(1000, Watchdog);
                watchdog.Start();
            });
        }

        /// <summary>
        /// ハートビート
        /// </summary>
        private static void Watchdog()
        {
            // Any status other than Succeed triggers KillProcess. An empty Token is passed to the
            // check unchanged.
            CommandStatus status = CommandUtil.CheckLicenseToken(Token).Status;
            if (status != CommandStatus.Succeed)
            {
                KillProcess();
            }
            return;
        }

        /// <summary>
        /// プロセスを終了させ
        /// </summary>
        private static void KillProcess()
        {
            // The shutdown work runs on a background task, so the caller returns at once, whether
            // that caller is the watchdog callback or an updater thread.
            Pribedex.SdkLog.WriteInfo("KillProcess 1:");
            // 親プロセスは少し強制循環、子プロセスは強制終了させる
            Task.Factory.StartNew(() =>
            {
                bool sendMessage = false;
                System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();

                // When this process has a main window, it is brought forward and sent WM_CLOSE,
                // and nothing more is done; the application's own close handling decides whether
                // it exits. Only a process without a main window goes on to the kill loop below.
                if (currentProcess.MainWindowHandle == IntPtr.Zero)
                {
                    sendMessage = true;
                }
                else
                {
                    IntPtr handle = currentProcess.MainWindowHandle;
                    SetForegroundWindow(handle);
                    // SendMessage blocks this task until the window procedure has handled the
                    // message. No kill follows, even if the window stays open afterwards.
                    SendMessage(handle, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                }

                if (sendMessage)
                {
                    // The kill loop is bounded to 3 minutes from this moment and checks once per
                    // second.
                    DateTime startTime = DateTime.Now;

                    // トークン更新する場合、処理は終わりかのチェック、
                    // ウィンドウが表示されている場合は終了メッセージ送信（一応）
                    while (true)
                    {
                        // Looks up every process with the same name, this one included. The two
                        // flags below split them by whether each has a main window.
                        System.Diagnostics.Process[] permissionProcesses = System.Diagnostics.Process.GetProcessesByName(currentProcess.ProcessName);
                        bool isPartsProcesses = Array.Exists(permissionProcesses, x => x.MainWindowHandle == IntPtr.Zero);
                        bool isMainProcesses = Array.Exists(permissionProcesses, x => x.MainWindowHandle != IntPtr.Zero);
                        // The loop ends when no process with this name is left. While any
                        // same-named process still has a main window, nothing is killed and the
                        // loop only waits until the time limit.
                        if (!isPartsProcesses && !isMainProcesses)
                        {
                            // プロセスが存在しない
                            break;
                        }

                        // Main側のプロセスが存在するが、メインウィンドウがない場合、強制終了
                        // アプリケーションから起動する　（親（ランチャー的な）型）でメインウィンドウが存在しないプロセスを強制終了する
                        if (!isMainProcesses && isPartsProcesses)
                        {
                            // 実行ファイル名を比較して、同じ場合は終了させる。
                            foreach (System.Diagnostics.Process process in permissionProcesses)
                            {
                                // Only processes whose executable path equals this one's are
                                // killed, and this process is among them; same-named programs from
                                // other folders survive. An exception from reading MainModule ends
                                // the task.
                                if (process.MainModule.FileName.Equals(currentProcess.MainModule.FileName))
                                {
                                    process.Kill();
                                }
                            }
                        }

                        // Elapsed time is measured with DateTime.Now, so a change to the system
                        // clock shifts the 3-minute limit.
                        TimeSpan span = DateTime.Now - startTime;
                        // 一定時間経過したら中止
                        if (span > TimeSpan.FromMinutes(3))
                        {
                            break;
                        }
                        Thread.Sleep(1000);
                    }
                }
            });
        }

        /// <summary>
        /// アプリケーションのバージョンを取得する
        /// </summary>
        /// <param name="applicationFilePath"></param>
        /// <returns></returns>
        private static Version GetApplicationVersion(string applicationFilePath)
        {
            // Returns the first version found from three sources, tried in order: a ProductVersion
            // file next to the executable, the assembly version when the file is a managed
            // assembly, then the file's version resource. Each failure is swallowed so the next
            // source is tried. A null result means no source gave a version that could be parsed.
            Version version = null;

            // ビルド時に出力されるファイルに書かれたバージョン情報を取得する
            string buildVersionFilePath = Path.Combine(Path.GetDirectoryName(applicationFilePath), "ProductVersion");
            if (File.Exists(buildVersionFilePath))
            {
                try
                {
                    using (StreamReader sr = new StreamReader(buildVersionFilePath))
                    {
                        version = new Version(sr.ReadToEnd());
                    }
                }
                catch
                {
                }
            }

            // ビルド時のバージョン情報が取得できなかった場合

            // アプリケーションがマネージコードの場合
            if (version == null)
            {
                try
                {
                    // LoadFrom loads the target into the current application domain, where it
                    // stays loaded. A native executable throws BadImageFormatException, which
                    // moves on to the file-version source.
                    version = System.Reflection.Assembly.LoadFrom(applicationFilePath).GetName().Version;
                }
                catch
                {
                }
            }

            // システムファイルの場合
            if (version == null)
            {
                try
                {
                    // FileVersion can be null, or text such as 1, 2, 3, 4 that Version rejects.
                    // Either case throws here and the method returns null.
                    version = new Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(applicationFilePath).FileVersion);
                }
                catch
                {
                    return null;
                }
            }

            return version;
        }
        #endregion ライセンス保持プロセスの監視


        #region DLL公開関数
        /// <summary>
        /// アクティベーション待機開始
        /// </summary>
        /// <param name="isInstall">B-riteが見つからない場合にインストールするかどうか</param>
        /// <param name="serverUrl"></param>
        /// <returns>true:成功 false:失敗</returns>
        public static bool Ping(bool isInstall = false, string serverUrl = "")
        {
            Pribedex.SdkLog.WriteInfo("Ping 1: ");
            // The runtime check runs on every call rather than trusting the cached scan. It uses
            // the defaults, isInstall false and an empty URL, so any install prompting comes only
            // from the CheckInstall call below and not from inside CheckPribedex.
            if (!CheckPribedex())
            {
                // A signature error reported by the scan ends the call here, before any install
                // handling.
                if (!SignatureFlag)
                {
                    return false;
                }

                // The single & evaluates both operands and gives the same result as && would. With
                // a URL and isInstall true, CheckInstall may download and launch the runtime
                // installer. Any other combination passes an empty URL and false, so only the
                // registry lookup runs and no dialog appears. Either way Ping returns false for
                // this call, and CheckInstall's result is ignored.
                if (serverUrl != "" & isInstall)
                {
                    // 初回起動のみ発生
                    CheckInstall(serverUrl, isInstall);
                }
                else
                {
                    // 初回起動のみ発生
                    CheckInstall("", false);
                }

                return false;
            }

            // EXE or Images 改ざんチェック
            if (CommandUtil.CheckSignature() != CommandStatus.Succeed)
            {
                return false;
            }

            Pribedex.SdkLog.WriteInfo("Ping 2: ");
            // CheckPribedex returns true only after storing a Succeed scan, so this final check
            // matches that result.
            if (RuntimeInfo.ScanResult != null && RuntimeInfo.ScanResult.Status == CommandStatus.Succeed)
            {
                Pribedex.SdkLog.WriteInfo("Ping 3: ");
                return true;
            }
            return false;
        }

        /// <summary>
        /// B-rite攻勢状態を確認する
        /// </summary>
        /// <param name="serverUrl"></param>
        /// <returns></returns>
        public static CommandStatus PingServer(string serverUrl)
        {
            // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
            if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
            {
                // 再度runtimeの状態調査した上で、エラーが発生しているかで判定する。
                if (!CheckPribedex(true, serverUrl))
                {
                    // Reports why the runtime is unusable. This is the stored scan status, such as
                    // PribedexConnectionError after a polling timeout, or Failed when no scan was
                    // ever stored. Here CheckPribedex runs with isInstall true, so a missing or
                    // outdated runtime may first trigger an install or a prompt.
                    return RuntimeInfo.ScanResult != null ? RuntimeInfo.ScanResult.Status : CommandStatus.Failed;
                }
            }
            // The signature status is returned unchanged, so callers can tell a signature failure
            // from a server failure by its code.
            CommandStatus checkSignature = CommandUtil.CheckSignature();
            if (checkSignature != CommandStatus.Succeed)
            {
                return checkSignature;
            }
            // URLチェック
            CommandResponseValidateInput validateInput = CommandUtil.ValidateInput(new CommandRequestValidateInput { ServerUrl = serverUrl, HasServerUrl = true, });
            // The URL format is validated before any network call, and an invalid URL returns the
            // validation status without pinging. The ping result is not stored in
            // RuntimeInfo.PingResult, unlike in the login paths.
            if (validateInput.Status != CommandStatus.Succeed)
            {
                return validateInput.Status;
            }
            return CommandUtil.Ping(serverUrl).Status;
        }

        /// <summary>
        /// Same gate as PingServer without the URL validation, and visible only inside the
        /// assembly. The server URL reaches CommandUtil.Ping unchecked.
        /// </summary>
        internal static CommandStatus PingToApi(string serverUrl)
        {
            // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
            if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
            {
                // 再度runtimeの状態調査した上で、エラーが発生しているかで判定する。
                if (!CheckPribedex(true, serverUrl))
                {
                    return RuntimeInfo.ScanResult != null ? RuntimeInfo.ScanResult.Status : CommandStatus.Failed;
                }
            }
            CommandStatus checkSignature = CommandUtil.CheckSignature();
            if (checkSignature != CommandStatus.Succeed)
            {
                return checkSignature;
            }
            return CommandUtil.Ping(serverUrl).Status;
        }

        /// <summary>
        /// ログオンを行います。
        /// </summary>
        /// <param name="user">メールアドレス</param>
        /// <param name="password">パスワード</param>
        /// <param name="serverUrl"></param>
        /// <returns>ログオン結果</returns>
        public static AuthenticationResult Authentication(string user, string password, string serverUrl = "")
        {
            // Signs a user in with email and password and returns an access token with its
            // ExpiresIn value. It does not obtain a license token or start the watchdog. The steps
            // run in a fixed order, and each can stop the call with its own status: runtime check,
            // signature check, input validation, server ping, then CommandUtil.Authentication.
            Pribedex.SdkLog.WriteInfo("Authentication 1:");
            // Preset to Failed, so the runtime-check exit reports Failed when no scan result
            // exists.
            AuthenticationResult authResult = new AuthenticationResult()
            {
                Status = CommandStatus.Failed
            };

            // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
            if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
            {
                // 再度runtimeの状態調査した上で、エラーが発生しているかで判定する。
                if (!CheckPribedex(true, serverUrl))
                {
                    // The scan's own status, for example a connection timeout, is preferred over
                    // the generic Failed.
                    if (RuntimeInfo.ScanResult != null)
                    {
                        authResult.Status = RuntimeInfo.ScanResult.Status;
                        return authResult;
                    }
                    return authResult;
                }
            }
            CommandStatus checkSignature = CommandUtil.CheckSignature();
            if (checkSignature != CommandStatus.Succeed)
            {
                authResult.Status = checkSignature;
                return authResult;
            }

            Pribedex.SdkLog.WriteInfo("Login 2: ");
            // ログオン入力値チェック
            CommandResponseValidateInput validateInput = CommandUtil.ValidateInput(new CommandRequestValidateInput
            {
                HasDeveloperKey = false,
                DeveloperKey = string.Empty,
                HasApplicationId = false,
                ApplicationId = string.Empty,
                HasEmail = true,
                Email = user,
                HasPassword = true,
                Password = password,
                HasProcessName = false,
                ProcessName = string.Empty,
                HasBorrowTermDate = false,
                BorrowTermDate = string.Empty,
                HasServerUrl = true,
                ServerUrl = serverUrl,
            });
            // Only email, password and server URL are checked here. Error dialogs appear only when
            // ShowLoginErrorMessage is true; otherwise the caller receives just the status.
            if (validateInput.Status != CommandStatus.Succeed)
            {
                if (ShowLoginErrorMessage)
                {
                    System.Windows.Forms.MessageBox.Show(validateInput.Message, "失敗", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                authResult.Status = validateInput.Status;
                return authResult;
            }

            Pribedex.SdkLog.WriteInfo("Authentication 2: ");
            // 前回と違うサーバの場合のみ確認
            if (RuntimeInfo.PingResult == null || RuntimeInfo.PingResult.Status != CommandStatus.Succeed)
            {
                // The ping runs only when no earlier ping has succeeded. Once
                // RuntimeInfo.PingResult holds a success, later calls skip the ping even when
                // serverUrl is different. A failed ping is stored too, so the next call pings
                // again.
                RuntimeInfo.PingResult = CommandUtil.Ping(serverUrl);
                if (RuntimeInfo.PingResult.Status != CommandStatus.Succeed)
                {
                    if (ShowLoginErrorMessage)
                    {
                        System.Windows.Forms.MessageBox.Show(RuntimeInfo.PingResult.Message, "失敗", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                    authResult.Status = RuntimeInfo.PingResult.Status;
                    return authResult;
                }
            }
            // ログオンを行いトークンを取得する。
            CommandResponseAuthentication resAuth = CommandUtil.Authentication(user, password, serverUrl, DeviceKey);
            // DeviceKey comes from the last scan, so it reflects the runtime found by the checks
            // above.
            if (resAuth.Status == CommandStatus.Succeed)
            {
                authResult.Status = resAuth.Status;

                // アクセストークン保持する
                authResult.AccessToken = resAuth.Session.AccessToken;
                // ExpiresIn is copied from the session as is, with no conversion here.
                authResult.AccessTokenExpired = resAuth.Session.ExpiresIn;
            }
            else
            {
                if (ShowLoginErrorMessage)
                {
                    System.Windows.Forms.MessageBox.Show(resAuth.Message, "失敗", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }

                authResult.Status = resAuth.Status;
            }
            return authResult;
        }

        /// <summary>
        /// ログオンフォーム表示
        /// </summary>
        /// <param name="title">フォーム表示名称</param>
        /// <returns>ログインフォームで入力されたメールアドレス</returns>
        /// <remarks>認証失敗の場合、入力値：入力なし</remarks>
        public static AuthenticationResult AuthenticationForm(string title = "", string serverUrl = "", string copyright = "")
        {
            // Signs in through the shared sign-in form, which runs as a separate process, instead
            // of taking credentials as arguments. After the usual runtime, signature and ping
            // checks, CommandUtil builds the form's launch settings and a key. The form is started
            // through Util.StartProcess, and the session it produced is then fetched with that
            // key. Any exception is logged and turns into Failed.
            Pribedex.SdkLog.WriteInfo("AuthenticationForm 1: " + title);
            // Status stays at its default until a branch sets it; every path below assigns it
            // before returning.
            AuthenticationResult authResult = new AuthenticationResult();

            try
            {
                #region コマンドエラーリザルト確認
                // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
                if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
                {
                    // 再度runtimeの状態調査した上で、エラーが発生しているかで判定する。
                    if (!CheckPribedex(true, serverUrl))
                    {
                        if (RuntimeInfo.ScanResult != null)
                        {
                            authResult.Status = RuntimeInfo.ScanResult.Status;
                            return authResult;
                        }
                        authResult.Status = CommandStatus.Failed;
                        return authResult;
                    }
                }
                CommandStatus checkSignature = CommandUtil.CheckSignature();
                if (checkSignature != CommandStatus.Succeed)
                {
                    authResult.Status = checkSignature;
                    return authResult;
                }
                #endregion コマンドエラーリザルト確認

                #region リザルトエラー確認
                // 前回と違うサーバの場合のみ確認
                if (RuntimeInfo.PingResult == null || RuntimeInfo.PingResult.Status != CommandStatus.Succeed)
                {
                    RuntimeInfo.PingResult = CommandUtil.Ping(serverUrl);
                    if (RuntimeInfo.PingResult.Status != CommandStatus.Succeed)
                    {
                        authResult.Status = RuntimeInfo.PingResult.Status;
                        return authResult;
                    }
                }
                #endregion リザルトエラー確認

                #region ログオンフォーム起動
                // 共用ログオンフォーム用の設定を作成。
                CommandResponseGetAuthNFormSetting authNResult =
                    CommandUtil.GetAuthNFormSetting(serverUrl, "", "", title, DeviceKey, true, copyright);
                // The settings call passes an empty auth URL and API key and true as the flag,
                // whereas AuthenticationFormWithDareAuth passes its own values and false. When the
                // settings cannot be built, the result is Cancel rather than the settings status.
                if (authNResult.Status == CommandStatus.Succeed)
                {
                    // ログオンフォームを起動
                    int status = Util.StartProcess(authNResult.Process, authNResult.Args, true);

                    // ログオンフォームで入力された認証情報でトークン取得
                    CommandResponseGetSessionByTemporaryKey res = CommandUtil.GetSessionByTemporaryKey(authNResult.Key);
                    #endregion ログオンフォーム起動
                    #region アクセストークン情報設定
                    // The session is looked up by the temporary key whatever the form process
                    // returned. Only when that lookup fails is the integer StartProcess returned
                    // reported as if it were a CommandStatus.
                    if (res.Status == CommandStatus.Succeed)
                    {
                        // AccessToken処理
                        authResult.Status = res.Status;

                        // アクセストークン保持する
                        authResult.AccessToken = res.Session.AccessToken;

                        // ExpiresIn from the session is passed through unchanged.
                        authResult.AccessTokenExpired = res.Session.ExpiresIn;
                        return authResult;
                    }

                    // 失敗
                    // ログオンフォームを自分で起動した場合、キャンセルを返す。
                    // キャンセルボタンの担保
                    authResult.Status = (CommandStatus)status;
                    #endregion アクセストークン情報設定
                }
                else
                {
                    authResult.Status = CommandStatus.Cancel;
                    return authResult;
                }
            }
            catch (Exception ex)
            {
                // Only ex.Message is written to the SDK log.
                Pribedex.SdkLog.WriteError(ex.Message);
                // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
                authResult.Status = CommandStatus.Failed;
            }

            return authResult;
        }


        /// <summary>
        /// ログオンフォーム表示
        /// </summary>
        /// <param name="title">フォーム表示名称</param>
        /// <returns>ログインフォームで入力されたメールアドレス</returns>
        /// <remarks>認証失敗の場合、入力値：入力なし</remarks>
        public static AuthenticationResult AuthenticationFormWithDareAuth(string title = "", string serverUrl = "", string authUrl = "", string firebaseApiKey = "", string copyright = "")
        {
            // Same flow as AuthenticationForm, except that an authentication URL and API key are
            // passed to the form settings and the final flag is false. The log line reuses the
            // AuthenticationForm label.
            Pribedex.SdkLog.WriteInfo("AuthenticationForm 1: " + title);
            AuthenticationResult authResult = new AuthenticationResult();

            try
            {
                // A null or empty key is replaced with a fixed value before the runtime checks, so
                // the form settings always receive a non-empty key.
                if (string.IsNullOrEmpty(firebaseApiKey))
                {
                    // ブラウザパッケージ内に設定済みの値
                    firebaseApiKey = "YOUR_FIREBASE_API_KEY";
                }

                #region コマンドエラーリザルト確認
                // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
                if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
                {
                    // 再度runtimeの状態調査した上で、エラーが発生しているかで判定する。
                    if (!CheckPribedex(true, serverUrl))
                    {
                        if (RuntimeInfo.ScanResult != null)
                        {
                            authResult.Status = RuntimeInfo.ScanResult.Status;
                            return authResult;
                        }

                        authResult.Status = CommandStatus.Failed;
                        return authResult;
                    }
                }
                CommandStatus checkSignature = CommandUtil.CheckSignature();
                if (checkSignature != CommandStatus.Succeed)
                {
                    authResult.Status = checkSignature;
                    return authResult;
                }
                #endregion コマンドエラーリザルト確認
                #region リザルトエラー確認
                // 前回と違うサーバの場合のみ確認
                if (RuntimeInfo.PingResult == null || RuntimeInfo.PingResult.Status != CommandStatus.Succeed)
                {
                    RuntimeInfo.PingResult = CommandUtil.Ping(serverUrl);
                    if (RuntimeInfo.PingResult.Status != CommandStatus.Succeed)
                    {
                        authResult.Status = RuntimeInfo.PingResult.Status;
                        return authResult;
                    }
                }
                #endregion リザルトエラー確認

                #region ログオンフォーム起動
                // 共用ログオンフォーム用の設定を作成。
                CommandResponseGetAuthNFormSetting authNResult =
                    CommandUtil.GetAuthNFormSetting(serverUrl, authUrl, firebaseApiKey, title, DeviceKey, false, copyright);
                // As in AuthenticationForm, failing to build the settings gives Cancel, and a
                // failed session lookup gives the form process's return value cast to
                // CommandStatus.
                if (authNResult.Status == CommandStatus.Succeed)
                {
                    // ログオンフォームを起動
                    int status = Util.StartProcess(authNResult.Process, authNResult.Args, true);

                    // ログオンフォームで入力された認証情報でトークン取得
                    CommandResponseGetSessionByTemporaryKey res = CommandUtil.GetSessionByTemporaryKey(authNResult.Key);
                    #endregion ログオンフォーム起動
                    #region アクセストークン情報設定
                    if (res.Status == CommandStatus.Succeed)
                    {
                        // AccessToken処理
                        authResult.Status = res.Status;

                        // アクセストークン保持する
                        authResult.AccessToken = res.Session.AccessToken;
                        authResult.AccessTokenExpired = res.Session.ExpiresIn;
                        return authResult;
                    }

                    // 失敗
                    // ログオンフォームを自分で起動した場合、キャンセルを返す。
                    // キャンセルボタンの担保
                    authResult.Status = (CommandStatus)status;
                    #endregion アクセストークン情報設定
                }
                else
                {
                    authResult.Status = CommandStatus.Cancel;
                    return authResult;
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
                // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
                authResult.Status = CommandStatus.Failed;
            }

            return authResult;
        }

        /// <summary>
        /// ログオフを行う
        /// </summary>
        /// <returns>True ログオフ成功 / False ログオフ失敗</returns>
        public static bool Deauthentication(string serverUrl)
        {
            // Signs the user out of the session authenticated for serverUrl and returns true only
            // on Succeed. A failed runtime or signature check, a non-Succeed status and any
            // exception all give false, so the caller cannot tell them apart.
            try
            {
                Pribedex.SdkLog.WriteInfo("Deauthentication 1:");
                // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
                if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
                {
                    // 再度runtimeの状態調査した上で、エラーが発生しているかで判定する。
                    if (!CheckPribedex(true, serverUrl))
                    {
                        return false;
                    }
                }
                // EXE or Images 改ざんチェック
                if (CommandUtil.CheckSignature() != CommandStatus.Succeed)
                {
                    return false;
                }

                Pribedex.SdkLog.WriteInfo("Deauthentication 2:");
                if (CommandUtil.Deauthentication(serverUrl).Status == CommandStatus.Succeed)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// ログオンを行います。
        /// </summary>
        /// <param name="devKey">開発者キー</param>
        /// <param name="appId">アプリケーションID</param>
        /// <param name="user">メールアドレス</param>
        /// <param name="password">パスワード</param>
        /// <param name="serverUrl"></param>
        /// <returns>ログオン結果</returns>
        public static CommandResult Login(
            string devKey, string appId, string user, string password, LoginType loginType = LoginType.Network,
            bool autoLogoutOnExit = true, string processName = "", bool saveSeed = false, string borrowTermDate = "",
            string serverUrl = "", LicenseStatus licenseStatus = LicenseStatus.Multi)
        {
            // Full credential login. After the runtime and signature gates, it fills in
            // processName, validates every input and pings, then authenticates and authorizes in a
            // single CommandUtil call. On success it returns the license token selected by
            // LicenseIndex along with the email that was passed in. It also stores the token in
            // Token and, with autoLogoutOnExit, starts the watchdog.
            Pribedex.SdkLog.WriteInfo("Login 1: " + appId);
            // Preset to Failed, so the runtime-check exit with no stored scan still reports a
            // failure.
            CommandResult ret = new CommandResult(devKey, appId)
            {
                Status = CommandStatus.Failed
            };

            #region コマンドエラーリザルト確認
            // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
            if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
            {
                // 再度runtimeの状態調査した上で、エラーが発生しているかで判定する。
                if (!CheckPribedex(true, serverUrl))
                {
                    if (RuntimeInfo.ScanResult != null)
                    {
                        ret.Status = RuntimeInfo.ScanResult.Status;
                        return ret;
                    }
                    return ret;
                }
            }
            CommandStatus checkSignature = CommandUtil.CheckSignature();
            if (checkSignature != CommandStatus.Succeed)
            {
                ret.Status = checkSignature;
                return ret;
            }
            #endregion コマンドエラーリザルト確認

            // プロセス名には必ずSDKの名前がはいる可能性があるので、
            // 実アプリケーションのプロセス名を取得する。
            Pribedex.SdkLog.WriteInfo("Login 2: ");
            // An empty process name is replaced with this process's own name before validation, so
            // HasProcessName is always true below and the license request always carries a name.
            if (string.IsNullOrEmpty(processName))
            {
                Pribedex.SdkLog.WriteInfo("Login 3: ");
                processName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
            }
            #region 入力値確認
            // ログオン入力値チェック
            CommandResponseValidateInput validateInput = CommandUtil.ValidateInput(new CommandRequestValidateInput
            {
                HasDeveloperKey = true,
                DeveloperKey = devKey,
                HasApplicationId = true,
                ApplicationId = appId,
                HasEmail = true,
                Email = user,
                HasPassword = true,
                Password = password,
                HasProcessName = !string.IsNullOrEmpty(processName),
                ProcessName = processName,
                HasBorrowTermDate = !string.IsNullOrEmpty(borrowTermDate),
                BorrowTermDate = borrowTermDate,
                HasServerUrl = true,
                ServerUrl = serverUrl,
            });
            #endregion 入力値確認
            #region 入力値リザルト
            // Validation covers developer key, application ID, email, password, process name and
            // server URL, and the borrow term date only when one is given.
            if (validateInput.Status != CommandStatus.Succeed)
            {
                if (ShowLoginErrorMessage)
                {
                    System.Windows.Forms.MessageBox.Show(validateInput.Message, "失敗", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                ret.Status = validateInput.Status;
                return ret;
            }
            #endregion 入力値リザルト
            #region PingServer
            Pribedex.SdkLog.WriteInfo($"Login 4: {loginType}");
            // 前回と違うサーバの場合のみ確認
            if (RuntimeInfo.PingResult == null || RuntimeInfo.PingResult.Status != CommandStatus.Succeed)
            {
                // Same ping rule as in Authentication: it is skipped once any earlier ping has
                // succeeded.
                RuntimeInfo.PingResult = CommandUtil.Ping(serverUrl);
                if (RuntimeInfo.PingResult.Status != CommandStatus.Succeed)
                {
                    if (ShowLoginErrorMessage)
                    {
                        System.Windows.Forms.MessageBox.Show(RuntimeInfo.PingResult.Message, "失敗", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                    ret.Status = RuntimeInfo.PingResult.Status;
                    return ret;
                }
            }
            #endregion PingServer
            // ログオンを行いトークンを取得する。
            string requestLoginType = (loginType == LoginType.Network) ? "network" : "standalone";

            #region ログオン認可
            // LoginType maps to the strings network and standalone, and any value other than
            // Network is sent as standalone.
            CommandResponseAuthNAndAuthZ resAuth = CommandUtil.AuthNAndAuthZ(user, password, appId, devKey, requestLoginType, autoLogoutOnExit, processName, serverUrl, DeviceKey);
            if (resAuth.Status == CommandStatus.Succeed)
            {
                ret.Status = resAuth.Status;
                ret.User = user;
                // Licenses is indexed by the LicenseIndex returned with the session. The user
                // reported back is the email passed in, not one read from the session.
                ret.Token = resAuth.Session.Licenses[resAuth.LicenseIndex].LicenseToken;

                // グローバル変数に一時設定
                Token = ret.Token;

                // 自動ログオフする場合は開始
                if (autoLogoutOnExit)
                {
                    // With autoLogoutOnExit false no watchdog starts, but Token is still updated
                    // above.
                    StartWatchdog(ret.Token);
                }
            }
            else
            {
                ret.Status = resAuth.Status;
                if (ShowLoginErrorMessage)
                {
                    System.Windows.Forms.MessageBox.Show(resAuth.Message, "失敗", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            #endregion ログオン認可


            // On failure, ret.Token and ret.User stay unset and only Status changes.
            return ret;
        }

        /// <summary>
        /// 他のアプリケーションでログオンしたセッションを利用してログオンを行います。
        /// </summary>
        /// <param name="devKey">開発者キー</param>
        /// <param name="appId">アプリケーションID</param>
        /// <param name="loginType">ライセンスタイプ</param>
        /// <param name="autoLogoutOnExit">アプリケーション終了時自動ログオフ</param>
        /// <param name="processName">ライセンス利用プロセス名</param>
        /// <param name="borrowTermDate">貸出期限：yyyyMMddHHmm形式</param>
        /// <param name="serverUrl"></param>
        /// <returns>ログオン結果</returns>
        public static CommandResult LoginWithAuthn(
            string devKey, string appId, LoginType loginType = LoginType.Network,
            bool autoLogoutOnExit = true, string processName = "", string borrowTermDate = "",
            string serverUrl = "", LicenseStatus licenseStatus = LicenseStatus.Multi)
        {
            // Logs in using a session that another application has already authenticated against
            // serverUrl, so no credentials are passed. After the gates and validation it pings,
            // fetches that session by server URL, then authorizes it for this application. The
            // user email is read from the authorized session.
            Pribedex.SdkLog.WriteInfo("[PribedexCommand] Login 1: " + appId);
            // Unlike in Login, Status is not preset to Failed. The runtime-check exit without a
            // stored scan therefore returns whatever status the CommandResult constructor set.
            CommandResult ret = new CommandResult(devKey, appId);

            #region コマンドエラーリザルト確認
            // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
            if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
            {
                // 再度runtimeの状態調査した上で、エラーが発生しているかで判定する。
                if (!CheckPribedex(true, serverUrl))
                {
                    if (RuntimeInfo.ScanResult != null)
                    {
                        ret.Status = RuntimeInfo.ScanResult.Status;
                        return ret;
                    }
                    return ret;
                }
            }
            CommandStatus checkSignature = CommandUtil.CheckSignature();
            if (checkSignature != CommandStatus.Succeed)
            {
                ret.Status = checkSignature;
                return ret;
            }
            #endregion コマンドエラーリザルト確認
            #region 入力値確認
            // ログオン入力値チェック
            CommandResponseValidateInput validateInput = CommandUtil.ValidateInput(new CommandRequestValidateInput
            {
                HasDeveloperKey = true,
                DeveloperKey = devKey,
                HasApplicationId = true,
                ApplicationId = appId,
                HasProcessName = !string.IsNullOrEmpty(processName),
                ProcessName = processName,
                HasBorrowTermDate = !string.IsNullOrEmpty(borrowTermDate),
                BorrowTermDate = borrowTermDate,
                HasServerUrl = true,
                ServerUrl = serverUrl,
            });
            #endregion 入力値確認
            #region 入力値リザルト
            // Validation runs before an empty process name is filled in. An empty name is
            // therefore validated as absent (HasProcessName false) and replaced only afterwards.
            if (validateInput.Status != CommandStatus.Succeed)
            {
                if (ShowLoginErrorMessage)
                {
                    System.Windows.Forms.MessageBox.Show(validateInput.Message, "失敗", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                ret.Status = validateInput.Status;
                return ret;
            }
            #endregion 入力値リザルト

            Pribedex.SdkLog.WriteInfo("[PribedexCommand] Login 2: ");
            // プロセス名には必ずSDKの名前がはいる可能性があるので、
            // 実アプリケーションのプロセス名を取得する。
            if (string.IsNullOrEmpty(processName))
            {
                Pribedex.SdkLog.WriteInfo("[PribedexCommand] Login 3: ");
                processName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
            }
            #region PingServer

            Pribedex.SdkLog.WriteInfo($"[PribedexCommand] Login 4: {loginType}");
            // 前回と違うサーバの場合のみ確認
            if (RuntimeInfo.PingResult == null || RuntimeInfo.PingResult.Status != CommandStatus.Succeed)
            {
                RuntimeInfo.PingResult = CommandUtil.Ping(serverUrl);
                if (RuntimeInfo.PingResult.Status != CommandStatus.Succeed)
                {
                    if (ShowLoginErrorMessage)
                    {
                        System.Windows.Forms.MessageBox.Show(RuntimeInfo.PingResult.Message, "失敗", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                    ret.Status = RuntimeInfo.PingResult.Status;
                    return ret;
                }
            }
            #endregion PingServer
            #region ログオン準備 セッション取得
            // ログオン（認証）済みのセッションを取得する
            CommandResponseGetSessionByServerUrl resSession = CommandUtil.GetSessionByServerUrl(serverUrl);
            // Without an authenticated session for this server, its status is returned and no
            // authorization is attempted.
            if (resSession.Status != CommandStatus.Succeed)
            {
                if (ShowLoginErrorMessage)
                {
                    System.Windows.Forms.MessageBox.Show(resSession.Message, "失敗", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                ret.Status = resSession.Status;
                return ret;
            }
            #endregion ログオン準備 セッション取得
            // ログオン認可を行う
            string requestLoginType = (loginType == LoginType.Network) ? "network" : "standalone";

            #region ログオン認可
            // The session found above supplies the ID, and the license token is again chosen by
            // LicenseIndex.
            CommandResponseAuthorization resAuth = CommandUtil.Authorization(resSession.Session.SessionId, appId, devKey, requestLoginType, autoLogoutOnExit, processName, DeviceKey, serverUrl);
            if (resAuth.Status == CommandStatus.Succeed)
            {
                ret.Status = resAuth.Status;
                // The email comes from the authorized session because no user name was passed in.
                ret.User = resAuth.Session.User.Email;
                ret.Token = resAuth.Session.Licenses[resAuth.LicenseIndex].LicenseToken;

                // グローバル変数に一時設定
                Token = ret.Token;

                // 自動ログオフする場合は開始
                if (autoLogoutOnExit)
                {
                    StartWatchdog(ret.Token);
                }
            }
            else
            {
                ret.Status = resAuth.Status;
                if (ShowLoginErrorMessage)
                {
                    System.Windows.Forms.MessageBox.Show(resAuth.Message, "失敗", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            #endregion ログオン認可
            return ret;
        }
        /// <summary>
        /// 共用ログオンフォーム表示
        /// </summary>
        /// <param name="title">フォーム表示名称</param>
        /// <returns>ログインフォームで入力されたメールアドレス</returns>
        /// <remarks>認証失敗の場合、入力値：入力なし</remarks>
        public static CommandResult LoginForm(string devKey, string appId, string title = "", bool autoLogoutOnExit = false, string serverUrl = "", string copyright = "")
        {
            // First tries to reuse an existing authenticated session. It opens the shared sign-in
            // form only when no such session exists or reuse fails with a network-type status. On
            // success either path stores the license token in Token and may start the watchdog.
            // Exceptions are logged and turned into Failed, with the message kept in LastErrorMsg.
            Pribedex.SdkLog.WriteInfo("LoginForm 1: " + appId);
            CommandResult ret = new CommandResult(devKey, appId);
            try
            {
                // Both the reuse path and the form register this process's own name as the
                // licensed process; no caller argument supplies it.
                System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
                // nowPage is always true, so the reuse block below always runs.
                bool nowPage = true;

                #region コマンドエラーリザルト確認
                // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
                if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
                {
                    // 再度runtimeの状態調査した上で、エラーが発生しているかで判定する。
                    if (!CheckPribedex(true, serverUrl))
                    {
                        if (RuntimeInfo.ScanResult != null)
                        {
                            ret.Status = RuntimeInfo.ScanResult.Status;
                            return ret;
                        }
                        ret.Status = CommandStatus.Failed;
                        return ret;
                    }
                }
                CommandStatus checkSignature = CommandUtil.CheckSignature();
                if (checkSignature != CommandStatus.Succeed)
                {
                    ret.Status = checkSignature;
                    return ret;
                }
                #endregion コマンドエラーリザルト確認

                #region ログオン済みの場合は再ログオン
                if (nowPage)
                {
                    // The reuse attempt always requests a network license.
                    CommandResponseGetSessionByServerUrl resSessionByServerUrl = CommandUtil.GetSessionByServerUrl(serverUrl);
                    if (resSessionByServerUrl.Status == CommandStatus.Succeed)
                    {
                        CommandResponseAuthorization resAuth = CommandUtil.Authorization(
                            resSessionByServerUrl.Session.SessionId, appId, devKey, "network", autoLogoutOnExit, currentProcess.ProcessName, DeviceKey, serverUrl);
                        if (resAuth.Status == CommandStatus.Succeed)
                        {
                            ret.Status = CommandStatus.Succeed;
                            ret.Token = resAuth.Session.Licenses[resAuth.LicenseIndex].LicenseToken;
                            ret.User = resAuth.Session.User.Email;

                            // グローバル変数に一時設定
                            Token = ret.Token;

                            // 自動ログオフする場合は開始
                            if (autoLogoutOnExit)
                            {
                                StartWatchdog(ret.Token);
                            }
                            return ret;
                        }
                        else
                        {
                            // Network-type failures (NetworkError, NoNetworkConnection,
                            // ApiConnectionError, AuthenticationFileNotFound) fall through to the
                            // form. Any other failure shows an error box regardless of
                            // ShowLoginErrorMessage and returns that status without opening the
                            // form.
                            if (resAuth.Status != CommandStatus.NetworkError
                                && resAuth.Status != CommandStatus.NoNetworkConnection
                                && resAuth.Status != CommandStatus.ApiConnectionError
                                && resAuth.Status != CommandStatus.AuthenticationFileNotFound)
                            {
                                System.Windows.Forms.MessageBox.Show(resAuth.Message, "B-rite Runtime", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                ret.Status = resAuth.Status;
                                return ret;
                            }
                        }
                    }
                }
                #endregion ログオン済みの場合は再ログオン

                #region ログオンフォーム起動
                // The form settings get the app ID, developer key, auto-logout flag and process
                // name, with an empty trial path, auth URL and API key. True is passed for the
                // flag that the DareAuth variants pass as false.
                CommandResponseGetAuthNAndAuthZFormSetting authNResult =
                    CommandUtil.GetAuthNAndAuthZFormSetting(appId, devKey, autoLogoutOnExit, currentProcess.ProcessName, "", serverUrl, "", "", title, DeviceKey, true, copyright);
                if (authNResult.Status == CommandStatus.Succeed)
                {
                    // ログオンフォームを起動
                    int status = Util.StartProcess(authNResult.Process, authNResult.Args, true);
                    // ログオンフォームを自分で起動した場合、キャンセルを返す。
                    // キャンセルボタンの担保
                    #region アクセストークン情報設定
                    CommandResponseGetSessionByDeveloperKeyAndApplicationId res = CommandUtil.GetSessionByDeveloperKeyAndApplicationId(devKey, appId);
                    // The session is then looked up by developer key and application ID, not by a
                    // temporary key, and this happens whatever the form returned. A license
                    // already held for this app therefore counts as success. If the lookup fails,
                    // the form's return value is cast to CommandStatus.
                    if (res.Status == CommandStatus.Succeed)
                    {
                        // AccessToken処理
                        ret.Token = res.Session.Licenses[res.LicenseIndex].LicenseToken;
                        ret.User = res.Session.User.Email;
                        ret.Status = res.Status;

                        // グローバル変数に一時設定
                        Token = ret.Token;
                        Pribedex.SdkLog.WriteInfo("LoginForm 7:");
                        // 自動ログオフする場合は開始
                        if (autoLogoutOnExit)
                        {
                            StartWatchdog(ret.Token);
                        }
                        Pribedex.SdkLog.WriteInfo("LoginForm 8:");
                    }
                    else
                    {
                        ret.Status = (CommandStatus)status;
                        return ret;
                    }
                    #endregion アクセストークン情報設定
                }
                else
                {
                    // ログオンフォーム起動失敗
                    ret.Status = CommandStatus.Failed;
                    // Failing to build the settings gives Failed here, whereas the
                    // AuthenticationForm methods give Cancel in that case.
                    return ret;
                }
                #endregion ログオンフォーム起動
            }

            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
                ret.Status = CommandStatus.Failed;
                // LastErrorMsg is set only on this exception path.
                ret.LastErrorMsg = ex.Message;
            }

            return ret;
        }
        /// <summary>
        /// 共用ログオンフォーム表示
        /// </summary>
        /// <param name="title">フォーム表示名称</param>
        /// <returns>ログインフォームで入力されたメールアドレス</returns>
        /// <remarks>認証失敗の場合、入力値：入力なし</remarks>
        public static CommandResult LoginFormWithDareAuth(string devKey, string appId, string title = "",
            bool autoLogoutOnExit = false, string serverUrl = "", string trialFilePath = "",
            string authUrl = "", string firebaseApiKey = "", string copyright = "")
        {
            // Same two-stage flow as LoginForm, with an auth URL, API key and trial file path
            // passed to the form and false as the form flag. It differs in two checks.
            // BorrowedLicense joins the statuses that fall through to the form. The session is
            // fetched by the form's temporary key and the app ID, and only when the form process
            // returned 0.
            Pribedex.SdkLog.WriteInfo("LoginForm 1: " + appId);
            CommandResult ret = new CommandResult(devKey, appId);
            try
            {
                System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();

                // A null or empty key is replaced with the same fixed value as in
                // AuthenticationFormWithDareAuth.
                if (string.IsNullOrEmpty(firebaseApiKey))
                {
                    // ブラウザパッケージ内に設定済みの値
                    firebaseApiKey = "YOUR_FIREBASE_API_KEY";
                }


                bool nowPage = true;

                #region コマンドエラーリザルト確認
                // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
                if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
                {
                    // 再度runtimeの状態調査した上で、エラーが発生しているかで判定する。
                    if (!CheckPribedex(true, serverUrl))
                    {
                        if (RuntimeInfo.ScanResult != null)
                        {
                            ret.Status = RuntimeInfo.ScanResult.Status;
                            return ret;
                        }

                        ret.Status = CommandStatus.Failed;
                        return ret;
                    }
                }
                CommandStatus checkSignature = CommandUtil.CheckSignature();
                if (checkSignature != CommandStatus.Succeed)
                {
                    ret.Status = checkSignature;
                    return ret;
                }
                #endregion コマンドエラーリザルト確認

                #region ログオン済みの場合は再ログオン
                if (nowPage)
                {
                    CommandResponseGetSessionByServerUrl resSessionByServerUrl = CommandUtil.GetSessionByServerUrl(serverUrl);
                    if (resSessionByServerUrl.Status == CommandStatus.Succeed)
                    {
                        CommandResponseAuthorization resAuth = CommandUtil.Authorization(
                            resSessionByServerUrl.Session.SessionId, appId, devKey, "network", autoLogoutOnExit, currentProcess.ProcessName, DeviceKey, serverUrl);
                        if (resAuth.Status == CommandStatus.Succeed)
                        {
                            ret.Status = CommandStatus.Succeed;
                            ret.Token = resAuth.Session.Licenses[resAuth.LicenseIndex].LicenseToken;
                            ret.User = resAuth.Session.User.Email;

                            // グローバル変数に一時設定
                            Token = ret.Token;

                            // 自動ログオフする場合は開始
                            if (autoLogoutOnExit)
                            {
                                StartWatchdog(ret.Token);
                            }
                            return ret;
                        }
                        else
                        {
                            // Compared with LoginForm's list, BorrowedLicense also falls through
                            // to the form here instead of ending the call with an error box.
                            if (resAuth.Status != CommandStatus.NetworkError
                                && resAuth.Status != CommandStatus.NoNetworkConnection
                                && resAuth.Status != CommandStatus.ApiConnectionError
                                && resAuth.Status != CommandStatus.AuthenticationFileNotFound
                                && resAuth.Status != CommandStatus.BorrowedLicense)
                            {
                                System.Windows.Forms.MessageBox.Show(resAuth.Message, "B-rite Runtime", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                ret.Status = resAuth.Status;
                                return ret;
                            }
                        }
                    }
                }
                #endregion ログオン済みの場合は再ログオン

                #region ログオンフォーム起動
                CommandResponseGetAuthNAndAuthZFormSetting authNResult =
                    CommandUtil.GetAuthNAndAuthZFormSetting(appId, devKey, autoLogoutOnExit, currentProcess.ProcessName, trialFilePath, serverUrl, authUrl, firebaseApiKey, title, DeviceKey, false, copyright);
                if (authNResult.Status == CommandStatus.Succeed)
                {
                    // ログオンフォームを起動
                    int status = Util.StartProcess(authNResult.Process, authNResult.Args, true);
                    // ログオンフォームを自分で起動した場合、キャンセルを返す。
                    // キャンセルボタンの担保
                    if (status == 0)
                    {
                        #region アクセストークン情報設定
                        // Reached only when StartProcess returned 0. The temporary key ties this
                        // lookup to the session the form has just produced.
                        CommandResponseGetSessionByTemporaryKeyAndApplicationId res = CommandUtil.GetSessionByTemporaryKeyAndApplicationId(authNResult.Key, appId);
                        if (res.Status == CommandStatus.Succeed)
                        {
                            // AccessToken処理
                            ret.Token = res.Session.Licenses[res.LicenseIndex].LicenseToken;
                            ret.User = res.Session.User.Email;
                            ret.Status = res.Status;

                            // グローバル変数に一時設定
                            Token = ret.Token;
                            Pribedex.SdkLog.WriteInfo("LoginForm 7:");
                            // 自動ログオフする場合は開始
                            if (autoLogoutOnExit)
                            {
                                StartWatchdog(ret.Token);
                            }
                            Pribedex.SdkLog.WriteInfo("LoginForm 8:");
                        }
                        else
                        {
                            // A failed lookup returns the lookup's own status, not the form
                            // process's return value.
                            ret.Status = res.Status;
                            return ret;
                        }
                        #endregion アクセストークン情報設定
                    }
                    else
                    {
                        // Any non-zero form return is passed back cast to CommandStatus, and no
                        // session lookup is made.
                        ret.Status = (CommandStatus)status;
                        return ret;
                    }
                }
                else
                {
                    // ログオンフォーム起動失敗
                    ret.Status = CommandStatus.Failed;
                    return ret;
                }
                #endregion ログオンフォーム起動
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
                ret.Status = CommandStatus.Failed;
                ret.LastErrorMsg = ex.Message;
            }

            return ret;
        }

        /// <summary>
        /// アクセストークンとリフレッシュトークンからセッションを作成してログオンを行います。
        /// </summary>
        /// <param name="devKey">開発者キー</param>
        /// <param name="appId">アプリケーションID</param>
        /// <param name="accessToken">アクセストークン</param>
        /// <param name="refreshToken">リフレッシュトークン</param>
        /// <param name="loginType">ライセンスタイプ</param>
        /// <param name="autoLogoutOnExit">アプリケーション終了時自動ログオフ</param>
        /// <param name="processName">ライセンス利用プロセス名</param>
        /// <param name="borrowTermDate">貸出期限：yyyyMMddHHmm形式</param>
        /// <param name="serverUrl"></param>
        /// <returns>ログオン結果</returns>
        public static CommandResult LoginWithToken(
            string devKey, string appId, string accessToken, string refreshToken, LoginType loginType = LoginType.Network,
            bool autoLogoutOnExit = true, string processName = "", string borrowTermDate = "",
            string serverUrl = "", LicenseStatus licenseStatus = LicenseStatus.Multi, string authWebsiteUrl = "")
        {
            // Logs in with an access token and refresh token obtained elsewhere. After the gates,
            // it validates the inputs without email or password and pings. It then creates a
            // session from the tokens and authorizes it for this application. The license token is
            // stored the same way as in Login.
            Pribedex.SdkLog.WriteInfo("Login 1: " + appId);
            // Preset to Failed for the same reason as in Login.
            CommandResult ret = new CommandResult(devKey, appId)
            {
                Status = CommandStatus.Failed
            };

            #region コマンドエラーリザルト確認
            // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
            if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
            {
                // 再度runtimeの状態調査した上で、エラーが発生しているかで判定する。
                if (!CheckPribedex(true, serverUrl))
                {
                    if (RuntimeInfo.ScanResult != null)
                    {
                        ret.Status = RuntimeInfo.ScanResult.Status;
                        return ret;
                    }
                    return ret;
                }
            }
            CommandStatus checkSignature = CommandUtil.CheckSignature();
            if (checkSignature != CommandStatus.Succeed)
            {
                ret.Status = checkSignature;
                return ret;
            }
            #endregion コマンドエラーリザルト確認

            // プロセス名には必ずSDKの名前がはいる可能性があるので、
            // 実アプリケーションのプロセス名を取得する。
            if (string.IsNullOrEmpty(processName))
            {
                Pribedex.SdkLog.WriteInfo("Login 3: ");
                processName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
            }
            #region 入力値確認
            // ログオン入力値チェック
            CommandResponseValidateInput validateInput = CommandUtil.ValidateInput(new CommandRequestValidateInput
            {
                HasDeveloperKey = true,
                DeveloperKey = devKey,
                HasApplicationId = true,
                ApplicationId = appId,
                HasEmail = false,
                Email = string.Empty,
                HasPassword = false,
                Password = string.Empty,
                HasProcessName = !string.IsNullOrEmpty(processName),
                ProcessName = processName,
                HasBorrowTermDate = !string.IsNullOrEmpty(borrowTermDate),
                BorrowTermDate = borrowTermDate,
                HasServerUrl = true,
                ServerUrl = serverUrl,
            });
            #endregion 入力値確認
            #region 入力値リザルト
            if (validateInput.Status != CommandStatus.Succeed)
            {
                if (ShowLoginErrorMessage)
                {
                    System.Windows.Forms.MessageBox.Show(validateInput.Message, "失敗", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                ret.Status = validateInput.Status;
                return ret;
            }
            #endregion 入力値リザルト
            #region PingServer
            Pribedex.SdkLog.WriteInfo("Login 2: ");
            // 前回と違うサーバの場合のみ確認
            if (RuntimeInfo.PingResult == null || RuntimeInfo.PingResult.Status != CommandStatus.Succeed)
            {
                RuntimeInfo.PingResult = CommandUtil.Ping(serverUrl);
                if (RuntimeInfo.PingResult.Status != CommandStatus.Succeed)
                {
                    if (ShowLoginErrorMessage)
                    {
                        System.Windows.Forms.MessageBox.Show(RuntimeInfo.PingResult.Message, "失敗", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                    ret.Status = RuntimeInfo.PingResult.Status;
                    return ret;
                }
            }
            #endregion PingServer
            Pribedex.SdkLog.WriteInfo($"Login 4: {loginType}");

            #region セッション作成
            // 受け取ったトークンからセッションを作成する
            CommandResponseCreateSession resSession = CommandUtil.CreateSession(accessToken, 0, DateTime.Now.ToUniversalTime(), refreshToken, serverUrl, DeviceKey, string.Empty);
            #endregion セッション作成
            // The session is created from the tokens together with 0, the current UTC time, the
            // device key and an empty final argument. If creating it fails, authorization is
            // skipped and the creation status is returned.
            if (resSession.Status == CommandStatus.Succeed)
            {
                // ログオン認可を行う
                string requestLoginType = (loginType == LoginType.Network) ? "network" : "standalone";

                #region ログオン認可
                // Authorization is requested with the new session's ID, the mapped login type and
                // processName as filled in above.
                CommandResponseAuthorization resAuth = CommandUtil.Authorization(resSession.Session.SessionId, appId, devKey, requestLoginType, autoLogoutOnExit, processName, DeviceKey, serverUrl);
                if (resAuth.Status == CommandStatus.Succeed)
                {
                    ret.Status = resAuth.Status;
                    ret.Token = resAuth.Session.Licenses[resAuth.LicenseIndex].LicenseToken;
                    // The email is taken from the created session rather than from the
                    // authorization response.
                    ret.User = resSession.Session.User.Email;

                    // グローバル変数に一時設定
                    Token = ret.Token;

                    // 自動ログオフする場合は開始
                    if (autoLogoutOnExit)
                    {
                        StartWatchdog(ret.Token);
                    }
                }
                else
                {
                    if (ShowLoginErrorMessage)
                    {
                        System.Windows.Forms.MessageBox.Show(resAuth.Message, "失敗", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                    ret.Status = resAuth.Status;
                }
                #endregion ログオン認可
            }
            else
            {
                if (ShowLoginErrorMessage)
                {
                    System.Windows.Forms.MessageBox.Show(resSession.Message, "失敗", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                ret.Status = resSession.Status;
            }
            return ret;
        }

        /// <summary>
        /// 条件が合えばセッションを復元(ログオン)する
        /// </summary>
        /// <param name="devKey"></param>
        /// <param name="appId"></param>
        /// <param name="autoLogoutOnExit">プロセス終了時に作業を中止したかの判定をする場合はTrue</param>
        /// <param name="processName"></param>
        /// <param name="serverUrl"></param>
        /// <returns></returns>
        public static CommandResult RestoreSession(string devKey, string appId, bool autoLogoutOnExit = true, string processName = "", string serverUrl = "")
        {
            // Re-authorizes a session kept by the runtime for this developer key and application,
            // without any user input. Unlike the other entry points, it always reruns
            // CheckPribedex with isInstall true, and any failure there is reported as Failed
            // rather than as the scan status. serverUrl is used only for that check, because
            // Reauthorization takes no URL.
            Pribedex.SdkLog.WriteInfo("RestoreSession 1:");
            CommandResult ret = new CommandResult(devKey, appId);

            #region コマンドエラーリザルト確認
            // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
            if (!CheckPribedex(true, serverUrl))
            {
                ret.Status = CommandStatus.Failed;
                return ret;
            }
            CommandStatus checkSignature = CommandUtil.CheckSignature();
            if (checkSignature != CommandStatus.Succeed)
            {
                ret.Status = checkSignature;
                return ret;
            }
            #endregion コマンドエラーリザルト確認

            // プロセス名には必ずSDKの名前がはいる可能性があるので、
            // 実アプリケーションのプロセス名を取得する。
            if (string.IsNullOrEmpty(processName))
            {
                Pribedex.SdkLog.WriteInfo("Login 3: ");
                processName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
            }

            Pribedex.SdkLog.WriteInfo("RestoreSession 2:");
            // DeviceKey here comes from the scan that was just made.
            CommandResponseReauthorization reauthorization = CommandUtil.Reauthorization(appId, devKey, autoLogoutOnExit, processName, DeviceKey);
            if (reauthorization.Status == CommandStatus.Succeed)
            {
                Pribedex.SdkLog.WriteInfo("RestoreSession 3:");
                ret.Status = reauthorization.Status;
                // On success the token is stored and, with autoLogoutOnExit, the watchdog starts;
                // on failure only the status is returned.
                ret.Token = reauthorization.Session.Licenses[reauthorization.LicenseIndex].LicenseToken;
                ret.User = reauthorization.Session.User.Email;

                // グローバル変数に一時設定
                Token = ret.Token;

                // 自動ログオフする場合は開始
                if (autoLogoutOnExit)
                {
                    StartWatchdog(ret.Token);
                }
            }
            else
            {
                ret.Status = reauthorization.Status;
            }

            return ret;
        }

        /// <summary>
        /// ログオフを行う
        /// </summary>
        /// <param name="token">トークン</param>
        /// <returns>True ログオフ成功 / False ログオフ失敗</returns>
        public static bool Logout(string token, string processName = "")
        {
            // Releases the license held by token through Deauthorization and returns true only on
            // Succeed. Runtime or signature failures and exceptions give false. The shared Token
            // is not cleared here.
            try
            {
                Pribedex.SdkLog.WriteInfo("Logout 1:");
                // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
                if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
                {
                    // 再度runtimeの状態調査した上で、エラーが発生しているかで判定する。
                    if (!CheckPribedex())
                    {
                        // The runtime check here uses isInstall false, so no install dialogs
                        // appear.
                        return false;
                    }
                }
                // EXE or Images 改ざんチェック
                if (CommandUtil.CheckSignature() != CommandStatus.Succeed)
                {
                    return false;
                }

                Pribedex.SdkLog.WriteInfo("Logout 2:");
                if (CommandUtil.Deauthorization(token).Status == CommandStatus.Succeed)
                {
                    Pribedex.SdkLog.WriteInfo(" Logout 3:");
                    return true;
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// ログオン中のユーザーを取得
        /// </summary>
        /// <param name="serverUrl"></param>
        /// <returns></returns>
        public static User GetAuthenticatedUser(string serverUrl)
        {
            // Returns the user of the session authenticated for serverUrl, copied into a new User.
            // It returns null on any failed check, a missing session or an exception.
            try
            {
                // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
                if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
                {
                    // 再度runtimeの状態調査した上で、エラーが発生しているかで判定する。
                    if (!CheckPribedex())
                    {
                        return null;
                    }
                }
                // EXE or Images 改ざんチェック
                if (CommandUtil.CheckSignature() != CommandStatus.Succeed)
                {
                    return null;
                }
                CommandResponseGetSessionByServerUrl resSessionByServerUrl = CommandUtil.GetSessionByServerUrl(serverUrl);
                if (resSessionByServerUrl.Status == CommandStatus.Succeed)
                {
                    return new User
                    {
                        UserId = resSessionByServerUrl.Session.User.UserId,
                        FirebaseUserId = resSessionByServerUrl.Session.User.FirebaseUserId,
                        UserName = resSessionByServerUrl.Session.User.UserName,
                        Email = resSessionByServerUrl.Session.User.Email,
                        ServerUrl = resSessionByServerUrl.Session.ServerUrl
                    };
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return null;
        }
        /// <summary>
        /// ライセンスの状態を確認する。
        /// </summary>
        /// <returns>ライセンス状態</returns>
        public static CommandStatus IsLicenseValid(string token)
        {
            // Unlike the bool methods, this returns the status itself. That is the stored scan
            // status when the runtime check fails, the signature status when that check fails, and
            // otherwise CheckLicenseToken's status. An exception gives Failed.
            try
            {
                // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
                if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
                {
                    // 再度runtimeの状態調査した上で、エラーが発生しているかで判定する。
                    if (!CheckPribedex())
                    {
                        return RuntimeInfo.ScanResult != null ? RuntimeInfo.ScanResult.Status : CommandStatus.Failed;
                    }
                }
                // EXE or Images 改ざんチェック
                CommandStatus result = CommandUtil.CheckSignature();
                if (result != CommandStatus.Succeed)
                {
                    return result;
                }
                return CommandUtil.CheckLicenseToken(token).Status;
            }
            catch
            {
            }
            return CommandStatus.Failed;
        }

        /// <summary>
        /// ライセンスの貸出
        /// </summary>
        /// <param name="token">トークン</param>
        /// <param name="expireDate">指定日時まで貸し出す</param>
        /// <returns></returns>
        public static bool BorrowLicense(string token, DateTime expireDate)
        {
            // expireDate is converted to UTC before it is sent. ToUniversalTime treats a value
            // whose Kind is Unspecified as local time.
            bool ret;
            try
            {
                // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
                if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
                {
                    // 再度runtimeの状態調査した上で、エラーが発生しているかで判定する。
                    if (!CheckPribedex())
                    {
                        return false;
                    }
                }
                // EXE or Images 改ざんチェック
                if (CommandUtil.CheckSignature() != CommandStatus.Succeed)
                {
                    return false;
                }

                if (CommandUtil.BorrowLicense(token, expireDate.ToUniversalTime()).Status == CommandStatus.Succeed)
                {
                    ret = true;
                }
                else
                {
                    ret = false;
                }
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// ライセンスの返却
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public static bool ReturnLicense(string token)
        {
            // Returns the borrowed license for token, giving true only on Succeed; any exception
            // is swallowed into false.
            bool ret;
            try
            {
                // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
                if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
                {
                    // 再度runtimeの状態調査した上で、エラーが発生しているかで判定する。
                    if (!CheckPribedex())
                    {
                        return false;
                    }
                }
                // EXE or Images 改ざんチェック
                if (CommandUtil.CheckSignature() != CommandStatus.Succeed)
                {
                    return false;
                }
                if (CommandUtil.ReturnLicense(token).Status == CommandStatus.Succeed)
                {
                    ret = true;
                }
                else
                {
                    ret = false;
                }
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// ライセンス移行ファイルのセッションをインポートする。
        /// </summary>
        /// <param name="sessionStr"></param>
        /// <returns></returns>
        public static bool ImportSession(string sessionStr, bool autoLogoutOnExit, string processName, string appId)
        {
            // Imports a session string from a transfer file for appId, registering processName and
            // the auto-logout flag. The first argument to ImportActivationFile is an empty string.
            // The token is not stored in Token, and no watchdog starts.
            try
            {
                // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
                if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
                {
                    // 再度runtimeの状態調査した上で、エラーが発生しているかで判定する。
                    if (!CheckPribedex())
                    {
                        return false;
                    }
                }
                // EXE or Images 改ざんチェック
                if (CommandUtil.CheckSignature() != CommandStatus.Succeed)
                {
                    return false;
                }

                return CommandUtil.ImportActivationFile("", sessionStr, appId, autoLogoutOnExit, processName, DeviceKey).Status == CommandStatus.Succeed;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// 使用を停止し、移行ファイルを作成するためのセッション情報を取得する。
        /// </summary>
        /// <param name="devKey">開発者キー</param>
        /// <param name="appId">アプリケーションID</param>
        /// <returns>ログオンセッション情報</returns>
        /// <remarks>異常だった場合、ログオンセッション情報なし</remarks>
        public static string ExportSession(string devKey, string appId)
        {
            // Finds the session for the developer key and app, exports a deactivation file for its
            // license token and returns the file content. Null stands for every failure, including
            // exceptions.
            try
            {
                // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
                if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
                {
                    // 再度runtimeの状態調査した上で、エラーが発生しているかで判定する。
                    if (!CheckPribedex())
                    {
                        return null;
                    }
                }
                // EXE or Images 改ざんチェック
                if (CommandUtil.CheckSignature() != CommandStatus.Succeed)
                {
                    return null;
                }

                CommandResponseGetSessionByDeveloperKeyAndApplicationId resSession = CommandUtil.GetSessionByDeveloperKeyAndApplicationId(devKey, appId);
                if (resSession.Status == CommandStatus.Succeed)
                {
                    CommandResponseExportDeactivationFile resExportDeactivationFile = CommandUtil.ExportDeactivationFile(resSession.Session.Licenses[resSession.LicenseIndex].LicenseToken);
                    if (resExportDeactivationFile.Status == CommandStatus.Succeed)
                    {
                        return resExportDeactivationFile.Content;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// シードファイル保存
        /// </summary>
        /// <param name="devKey">開発者キー</param>
        /// <param name="appId">アプリケーションID</param>
        /// <param name="user">メールアドレス</param>
        /// <param name="password">パスワード</param>
        /// <param name="loginType">ライセンスタイプ</param>
        /// <param name="borrowTermDate">貸出期限：yyyyMMddHHmm形式</param>
        /// <param name="seedFilePath">シードファイルパス：未指定の場合は保存ダイアログで指定する</param>
        /// <returns>ログオン結果</returns>
        public static CommandResult SaveSeedFile(
            string devKey, string appId, string user, string password, LoginType loginType = LoginType.Network,
            string borrowTermDate = "", string seedFilePath = "", LicenseStatus licenseStatus = LicenseStatus.Multi, Dictionary<string, string> metadata = null)
        {
            // Exports a seed file for a borrowed license. After the gates it rejects quotes in the
            // credentials, asks CommandUtil for the seed content, then writes it to seedFilePath
            // or to a path picked in a save dialog. Success is reported as FileAuth, not Succeed.
            // Every other outcome, including a cancelled dialog, leaves Failed, except that a
            // signature failure returns its own status.
            Pribedex.SdkLog.WriteInfo("SaveSeedFile 1: " + appId);
            CommandResult ret = new CommandResult(devKey, appId)
            {
                Status = CommandStatus.Failed
            };

            #region コマンドエラーリザルト確認
            // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
            if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
            {
                // 再度runtimeの状態調査した上で、エラーが発生しているかで判定する。
                if (!CheckPribedex())
                {
                    return ret;
                }
            }
            CommandStatus checkSignature = CommandUtil.CheckSignature();
            if (checkSignature != CommandStatus.Succeed)
            {
                ret.Status = checkSignature;
                return ret;
            }
            #endregion コマンドエラーリザルト確認

            // 2022/07/25 Lic.exe修正までの暫定処理
            if (!string.IsNullOrEmpty(user) && 0 <= user.IndexOf("\""))
            {
                // A double quote in the user name or password ends the call with Failed and only a
                // log warning; no dialog is shown.
                Pribedex.SdkLog.WriteWarning("Username and password cannot contain double-cotation marks");
                return ret;
            }
            if (!string.IsNullOrEmpty(password) && 0 <= password.IndexOf("\""))
            {
                Pribedex.SdkLog.WriteWarning("Username and password cannot contain double-cotation marks");
                return ret;
            }

            // ログオンを行いトークンを取得する。
            Pribedex.SdkLog.WriteInfo("SaveSeedFile 2: ");

            // The token type is always Borrow. The borrow date string goes through
            // Util.StrToDateTime and is then converted to UTC.
            CommandResponseExportSeedFile exportSeed = CommandUtil.ExportSeedFile(
                appId,
                devKey,
                TokenType.Borrow,
                user,
                password,
                DeviceKey,
                Util.StrToDateTime(borrowTermDate).ToUniversalTime(),
                metadata
                );

            if (exportSeed.Status == CommandStatus.Succeed)
            {
                // With no path given, a save dialog proposes the user name plus .seed. Cancelling
                // leaves the path empty, so nothing is written and Failed is returned.
                if (string.IsNullOrEmpty(seedFilePath))
                {
                    using (System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog())
                    {
                        dialog.Title = "アクティベートファイル保存";
                        dialog.FileName = user + ".seed";
                        dialog.Filter = "seedファイル(*.seed)|*.seed";
                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            seedFilePath = dialog.FileName;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(seedFilePath))
                {
                    // StreamWriter overwrites any existing file at that path and writes UTF-8
                    // without a byte order mark.
                    using (StreamWriter sw = new StreamWriter(seedFilePath))
                    {
                        sw.Write(exportSeed.Content);
                    }
                    ret.Status = CommandStatus.FileAuth;
                }
            }
            Pribedex.SdkLog.WriteInfo("SaveSeedFile 7:");

            return ret;
        }

        /// <summary>
        /// バージョンチェック
        /// </summary>
        /// <param name="appId">アプリケーションID</param>
        /// <param name="applicationFilePath">チェック対象アプリケーションのファイルパス</param>
        /// <param name="serverUrl"></param>
        /// <returns>true：新しいバージョンあり false:なし、または未取得</returns>
        public static bool CheckVersion(int appId, string applicationFilePath, string serverUrl)
        {
            // Returns true only when the installed file's version is strictly lower than the
            // latest version the server reports. Any failed check, an unreadable local version or
            // an exception gives false, the same answer as up to date. The runtime check here uses
            // isInstall true.
            if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
            {
                if (!CheckPribedex(true, serverUrl))
                {
                    return false;
                }
            }
            // EXE or Images 改ざんチェック
            if (CommandUtil.CheckSignature() != CommandStatus.Succeed)
            {
                return false;
            }
            try
            {
                CommandResponseGetLatestVersion latest = CommandUtil.GetLatestVersion(appId.ToString(), serverUrl);
                if (latest.Status == CommandStatus.Succeed)
                {
                    Version apVersion = GetApplicationVersion(applicationFilePath);
                    if (apVersion == null)
                    {
                        return false;
                    }
                    return apVersion.CompareTo(new Version(latest.LatestVersion)) < 0;
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// バージョンチェック
        /// </summary>
        /// <param name="appId">アプリケーションID</param>
        /// <param name="applicationFilePath">チェック対象アプリケーションのファイルパス</param>
        /// <param name="serverUrl"></param>
        public static void Update(int appId, string applicationFilePath, string serverUrl, bool isKillProcess = true)
        {
            // Asks the server for updater settings for the local version and starts the updater on
            // a new thread. With isKillProcess, that thread starts the updater with true, then
            // calls KillProcess whatever it returned. Otherwise the updater is started with false
            // and this process keeps running.
            if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
            {
                if (!CheckPribedex(true, serverUrl))
                {
                    return;
                }
            }
            // EXE or Images 改ざんチェック
            if (CommandUtil.CheckSignature() != CommandStatus.Succeed)
            {
                return;
            }
            try
            {
                Version apVersion = GetApplicationVersion(applicationFilePath);
                if (apVersion == null)
                {
                    return;
                }
                // Called with false here, where CheckVersionAndUpdate passes true. A Succeed
                // status alone is enough here, whereas CheckVersionAndUpdate also requires a
                // non-empty Process.
                CommandResponseGetUpdaterSetting ret = CommandUtil.GetUpdaterSetting(appId.ToString(), apVersion, false, serverUrl);
                if (ret.Status == CommandStatus.Succeed)
                {
                    if (isKillProcess)
                    {
                        #region 別スレッドで起動させる

                        // New threads are foreground threads by default, so the process stays
                        // alive at least until this thread finishes.
                        Thread updateProcess = new Thread(() =>
                        {
                            try
                            {
                                Util.StartProcess(ret.Process, ret.Args, true);
                                #region 自分のプロセスは終了
                                // KillProcess runs after StartProcess returns, whatever value it
                                // returned.
                                KillProcess();
                                #endregion 自分のプロセスは終了
                            }
                            catch (Exception ex)
                            {
                                Pribedex.SdkLog.WriteError(ex.Message);
                            }
                        });
                        updateProcess.Start();
                        #endregion 別スレッドで起動させる
                    }
                    else
                    {
                        #region 別スレッドで起動させる（自分のプロセスは継続）
                        Thread updateProcess = new Thread(() =>
                        {
                            try
                            {
                                Util.StartProcess(ret.Process, ret.Args, false);
                            }
                            catch (Exception ex)
                            {
                                Pribedex.SdkLog.WriteError(ex.Message);
                            }
                        });
                        updateProcess.Start();
                        #endregion 別スレッドで起動させる（自分のプロセスは継続）
                    }
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return;
        }

        /// <summary>
        /// バージョンチェック
        /// </summary>
        /// <param name="appId">アプリケーションID</param>
        /// <param name="applicationFilePath">チェック対象アプリケーションのファイルパス</param>
        /// <param name="serverUrl"></param>
        public static void CheckVersionAndUpdate(string appName, int appId, string applicationFilePath, string serverUrl, bool isKillProcess = true)
        {
            // Same as Update, except that it passes true to GetUpdaterSetting, requires a
            // non-empty Process, and closes this process only when the updater launch returned 0.
            if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
            {
                if (!CheckPribedex(true, serverUrl))
                {
                    return;
                }
            }
            // EXE or Images 改ざんチェック
            if (CommandUtil.CheckSignature() != CommandStatus.Succeed)
            {
                return;
            }
            try
            {
                Version apVersion = GetApplicationVersion(applicationFilePath);
                if (apVersion == null)
                {
                    return;
                }
                CommandResponseGetUpdaterSetting ret = CommandUtil.GetUpdaterSetting(appId.ToString(), apVersion, true, serverUrl);
                if ((ret.Status == CommandStatus.Succeed) && !string.IsNullOrEmpty(ret.Process))
                {

                    if (isKillProcess)
                    {
                        #region 別スレッドで起動させる

                        Thread updateProcess = new Thread(() =>
                        {
                            try
                            {
                                // A non-zero return from the launch keeps this process running.
                                if (Util.StartProcess(ret.Process, ret.Args, true) == 0)
                                {
                                    #region 自分のプロセスは終了
                                    KillProcess();
                                    #endregion 自分のプロセスは終了
                                }
                            }
                            catch (Exception ex)
                            {
                                Pribedex.SdkLog.WriteError(ex.Message);
                            }
                        });
                        updateProcess.Start();
                        #endregion 別スレッドで起動させる
                    }
                    else
                    {
                        #region 別スレッドで起動させる（自分のプロセスは継続）
                        Thread updateProcess = new Thread(() =>
                        {
                            try
                            {
                                Util.StartProcess(ret.Process, ret.Args, false);
                            }
                            catch (Exception ex)
                            {
                                Pribedex.SdkLog.WriteError(ex.Message);
                            }
                        });
                        updateProcess.Start();
                        #endregion 別スレッドで起動させる（自分のプロセスは継続）
                    }
                }
            }
            catch (Exception ex)
            {
                Pribedex.SdkLog.WriteError(ex.Message);
            }
            return;
        }

        /// <summary>
        /// アクセストークンの取得
        /// </summary>
        /// <param name="devKey">開発キー</param>
        /// <param name="appId">アプリケーションID</param>
        /// <returns>アクセストークン</returns>
        public static string GetApiAccessToken(string devKey, string appId)
        {
            // Gets an API access token for the session that holds a license for devKey and appId,
            // through GetAccessToken with DeviceKey. Null stands for any failure.
            Pribedex.SdkLog.WriteInfo("GetApiAccessToken 1:");
            string ret = null;

            if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
            {
                // 再度runtimeの状態調査した上で、エラーが発生しているかで判定する。
                if (!CheckPribedex())
                {
                    return ret;
                }
            }
            // EXE or Images 改ざんチェック
            if (CommandUtil.CheckSignature() != CommandStatus.Succeed)
            {
                return ret;
            }

            Pribedex.SdkLog.WriteInfo("GetApiAccessToken 2:");
            CommandResponseGetSessionByDeveloperKeyAndApplicationId resSession = CommandUtil.GetSessionByDeveloperKeyAndApplicationId(devKey, appId);
            if (resSession.Status == CommandStatus.Succeed)
            {
                CommandResponseGetAccessToken res = CommandUtil.GetAccessToken(resSession.Session.SessionId, DeviceKey);
                if (res.Status == CommandStatus.Succeed)
                {
                    ret = res.Session.AccessToken;
                }
            }

            Pribedex.SdkLog.WriteInfo("GetApiAccessToken 3:");
            return ret;
        }
        /// <summary>
        /// アクセストークンの取得
        /// </summary>
        /// <param name="serverUrl"></param>
        /// <returns></returns>
        public static string GetApiAccessToken(string serverUrl)
        {
            // Like the other overload, but the session is found through serverUrl rather than
            // through the developer key and app. Null stands for any failure.
            Pribedex.SdkLog.WriteInfo("GetApiAccessToken 1:");
            string ret = null;

            if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
            {
                // 再度runtimeの状態調査した上で、エラーが発生しているかで判定する。
                if (!CheckPribedex())
                {
                    return ret;
                }
            }
            // EXE or Images 改ざんチェック
            if (CommandUtil.CheckSignature() != CommandStatus.Succeed)
            {
                return ret;
            }

            Pribedex.SdkLog.WriteInfo("GetApiAccessToken 2:");
            // GetSessionByDeveloperKeyAndApplicationIdはログオンしていないと取得できない
            // ログオン（認証）済みのセッションを取得する
            CommandResponseGetSessionByServerUrl resSession = CommandUtil.GetSessionByServerUrl(serverUrl);
            if (resSession.Status == CommandStatus.Succeed)
            {
                CommandResponseGetAccessToken res = CommandUtil.GetAccessToken(resSession.Session.SessionId, DeviceKey);
                if (res.Status == CommandStatus.Succeed)
                {
                    ret = res.Session.AccessToken;
                }
            }

            Pribedex.SdkLog.WriteInfo("GetApiAccessToken 3:");
            return ret;
        }

        /// <summary>
        /// ライセンス情報を取得
        /// </summary>
        /// <param name="devKey"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        public static License GetLicense(string devKey, string appId)
        {
            // The shared License is reset first, so after any failure the GetLicense* getters
            // return a new object's defaults instead of the previous result. Status is set from
            // resLicense only on success; every failure path returns the fresh object without
            // setting it.
            License = new License();

            try
            {
                // トレイ、ブラウザが起動していないか、ブラウザのユーザーが自分ではない場合
                if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
                {
                    // 再度runtimeの状態調査した上で、エラーが発生しているかで判定する。
                    if (!CheckPribedex())
                    {
                        return License;
                    }
                }
                // EXE or Images 改ざんチェック
                if (CommandUtil.CheckSignature() != CommandStatus.Succeed)
                {
                    return License;
                }
                // devKeyとappIdに紐づくsessionとlicenseIndexを取得する
                CommandResponseGetSessionByDeveloperKeyAndApplicationId resLicense = CommandUtil.GetSessionByDeveloperKeyAndApplicationId(devKey, appId);
                if (resLicense.Status == CommandStatus.Succeed)
                {
                    Session session = resLicense.Session;
                    PribedexLicense license = session.Licenses[resLicense.LicenseIndex];

                    // devKeyとappIdに紐づくapplicationをセットする
                    PribedexApplication application = license.Applications.Find(a =>
                        a.DeveloperKey.Equals(devKey, StringComparison.OrdinalIgnoreCase) &&
                        a.ApplicationId.Equals(appId, StringComparison.OrdinalIgnoreCase));

                    // ログオンユーザーのメタデータをセットする
                    Dictionary<string, string> userMetadata = new Dictionary<string, string>();
                    // A duplicate metadata key keeps its first value, and later ones are skipped
                    // instead of making Dictionary.Add throw.
                    if (session.User.Metadata != null)
                    {
                        foreach (Metadata metadata in session.User.Metadata)
                        {
                            if (!userMetadata.ContainsKey(metadata.Key))
                            {
                                userMetadata.Add(metadata.Key, metadata.Value);
                            }
                        }
                    }

                    // ライセンス情報をセットする
                    License.ApplicationName = application.ApplicationName;
                    License.Grade = application.Grade;
                    License.User = session.User.Email;
                    License.IsLicenseValid = license.IsAuthorized;
                    // Token type strings are compared case-insensitively. An unrecognized type
                    // leaves LicenseType at the new object's default.
                    if (license.LicenseTokenType.Equals(TokenType.Network, StringComparison.OrdinalIgnoreCase))
                    {
                        License.LicenseType = LicenseType.Network;
                    }
                    else if (license.LicenseTokenType.Equals(TokenType.Borrow, StringComparison.OrdinalIgnoreCase))
                    {
                        License.LicenseType = LicenseType.Borrow;
                    }
                    else if (license.LicenseTokenType.Equals(TokenType.Standalone, StringComparison.OrdinalIgnoreCase))
                    {
                        License.LicenseType = LicenseType.Standalone;
                    }
                    License.IsTrial = license.IsTrial;
                    // Both dates are formatted through Util.ToDateString before the string getters
                    // hand them out.
                    License.BorrowTermDate = Util.ToDateString(license.BorrowEndAt);
                    License.TermDate = Util.ToDateString(license.LicenseEndAt);
                    License.UserMeatadata = userMetadata;
                    License.Status = resLicense.Status;
                    License.IsAutoAttach = license.IsAutoAttach;
                    // A perpetual ID that Util.StrToInt cannot convert becomes -1, and the native
                    // getter returns that value unchanged.
                    License.PerpetualLicenseId = Util.StrToInt(license.PerpetualLicenseId, -1);

                    return License;
                }
            }
            catch
            {
                // An exception after some fields were filled still returns License as it stands at
                // that point.
                return License;
            }
            return License;
        }

        /// <summary>
        /// 試用
        /// </summary>
        /// <param name="sessionStr"></param>
        /// <param name="appId"></param>
        /// <param name="autoLogoutOnExit"></param>
        /// <param name="processName"></param>
        /// <returns></returns>
        public static bool Trial(string sessionStr, string appId, bool autoLogoutOnExit, string processName, string serverUrl)
        {
            // Imports a trial file for appId, with a new GUID as the first argument. The runtime
            // check here uses isInstall true.
            if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
            {
                if (!CheckPribedex(true, serverUrl))
                {
                    return false;
                }
            }
            // EXE or Images 改ざんチェック
            if (CommandUtil.CheckSignature() != CommandStatus.Succeed)
            {
                return false;
            }

            CommandResponseImportTrialFile importTrial = CommandUtil.ImportTrialFile(Guid.NewGuid().ToString(), sessionStr, appId, autoLogoutOnExit, processName, DeviceKey, serverUrl);
            if (importTrial.Status == CommandStatus.Succeed)
            {
                // On success the trial's license token is stored in Token, readable through
                // GetToken, but no watchdog is started.
                Token = importTrial.Session.Licenses[importTrial.LicenseIndex].LicenseToken;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 試用ファイルチェック
        /// </summary>
        /// <param name="sessionStr"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        public static TrialData CheckTrial(string sessionStr, string appId)
        {
            // Validates a trial file for appId without importing it. It stores the trial count,
            // term unit and end date in the shared TrialData for the native getters. TrialState is
            // set only on success and otherwise stays at the fresh object's default.
            TrialData = new TrialData();
            if (RuntimeInfo.ScanResult == null || RuntimeInfo.ScanResult.Status != CommandStatus.Succeed)
            {
                if (!CheckPribedex())
                {
                    return TrialData;
                }
            }
            // EXE or Images 改ざんチェック
            if (CommandUtil.CheckSignature() != CommandStatus.Succeed)
            {
                return TrialData;
            }

            CommandResponseValidateTrialFile validateTrial = CommandUtil.ValidateTrialFile(sessionStr, appId);
            if (validateTrial.Status == CommandStatus.Succeed)
            {
                TrialData.TrialState = TrialState.Succeed;
                TrialData.TrialNumber = validateTrial.TrialNumber;
                TrialData.TermUnit = validateTrial.TermUnit;
                TrialData.TermDate = Util.ToDateString(validateTrial.LicenseEndAt);
            }
            return TrialData;
        }
        #endregion DLL公開関数
        
        #region DllExport公開関数
        /// <summary>
        /// アクティベーション待機開始
        /// </summary>
        /// <param name="install">アクティベーションツールインストール 0:なし 1:あり</param>
        /// <returns>0:失敗 1:成功</returns>
        [DllExport]
        public static int PingDx(int install, IntPtr pServerUrl)
        {
            // PtrToStringAuto reads a null-terminated string in the platform default character
            // set, which is UTF-16 on Windows, so native callers pass wide strings. A zero pointer
            // yields null.
            string serverUrl = Marshal.PtrToStringAuto(pServerUrl);
            // Any non-zero install value counts as true. The result is 1 for success and 0
            // otherwise.
            return Ping(install != 0, serverUrl) ? 1 : 0;
        }

        /// <summary>
        /// B-rite攻勢状態を確認する
        /// </summary>
        /// <param name="pServerUrl"></param>
        /// <returns></returns>
        [DllExport]
        public static int PingServer(IntPtr pServerUrl)
        {
            // The CommandStatus is returned as its integer value.
            return (int)PingServer(Marshal.PtrToStringAuto(pServerUrl));
        }

        /// <summary>
        /// 条件が合えばセッションを復元(ログオン)する
        /// </summary>
        /// <param name="pDevkey"></param>
        /// <param name="pAppId"></param>
        /// <param name="autoLogout">プロセス終了時に作業を中止したかの判定をする場合はTrue</param>
        /// <param name="pProcName"></param>
        /// <returns></returns>
        [DllExport]
        public static int RestoreSession(IntPtr pDevkey, IntPtr pAppId, int autoLogout, IntPtr pProcName)
        {
            // Calls the managed RestoreSession with an empty server URL. On success this wrapper
            // assigns Token again, to the value the managed call already stored.
            string devKey = Marshal.PtrToStringAuto(pDevkey);
            string appId = Marshal.PtrToStringAuto(pAppId);
            string processName = Marshal.PtrToStringAuto(pProcName);
            CommandResult ret = RestoreSession(devKey, appId, (autoLogout != 0), processName, "");
            if (ret.Status == CommandStatus.Succeed)
            {
                // トークンをメモリに保持しておく
                Token = ret.Token;
            }
            return (int)ret.Status;
        }

        /// <summary>
        /// トークンを取得する。すでにログオフしてる場合や、そもそもログオンしてない場合は空文字を返す。
        /// </summary>
        /// <returns></returns>
        [DllExport]
        public static IntPtr GetToken()
        {
            // StringToBSTR allocates a BSTR that the native caller owns and frees with
            // SysFreeString. Before any login Token is the empty string, which gives an empty
            // BSTR.
            return Marshal.StringToBSTR(Token);
        }

        /// <summary>
        /// ログオン（再ログオン対応）
        /// </summary>
        /// <param name="pDevkey">アプリケーションに割り当てられたディベロッパキー</param>
        /// <param name="pAppId">アプリケーションに割り当てられたアプリケーションID</param>
        /// <param name="pUser">ユーザ名（メールアドレス）</param>
        /// <param name="pPassword">パスワード</param>
        /// <param name="intLoginType">ライセンスの取得タイプをネットワークまたはスタンドアロンから選択</param>
        /// <param name="autoLogout">自動ログオフ　有効・無効</param>
        /// <param name="pProcName">ログオン元プロセス名　自動ログオフ有効時に追跡するためのもの</param>
        /// <param name="saveSeed">seedファイル自動生成　有効・無効</param>
        /// <param name="pBorrowTermDate">貸出期限</param>
        /// <param name="pServerUrl">ログオン先サーバ</param>
        /// <returns>結果ステータス</returns>
        [DllExport]
        public static int Login(
            IntPtr pDevkey, IntPtr pAppId, IntPtr pUser, IntPtr pPassword,
            int intLoginType, int autoLogout, IntPtr pProcName, int saveSeed,
            IntPtr pBorrowTermDate, IntPtr pServerUrl, int intLicenseStatus)
        {
            // Each integer flag must be exactly 0 or 1. The first out-of-range flag returns its
            // own negative code before any runtime work; otherwise the managed Login status is
            // returned as an int.
            string devKey = Marshal.PtrToStringAuto(pDevkey);
            string appId = Marshal.PtrToStringAuto(pAppId);
            string user = Marshal.PtrToStringAuto(pUser);
            string password = Marshal.PtrToStringAuto(pPassword);
            LoginType loginType;
            // 0 selects Network and 1 Standalone. Any other value returns -1050, so intLoginType
            // 2, for example, never reaches Login.
            if (intLoginType == 0)
            {
                loginType = LoginType.Network;
            }
            else if (intLoginType == 1)
            {
                loginType = LoginType.Standalone;
            }
            else
            {
                return -1050;
            }
            bool autoLogoutOnExit;
            // Here autoLogout must be exactly 0 or 1, unlike the exports that treat any non-zero
            // value as true; 2 returns -1060.
            if (autoLogout == 0)
            {
                autoLogoutOnExit = false;
            }
            else if (autoLogout == 1)
            {
                autoLogoutOnExit = true;
            }
            else
            {
                return -1060;
            }
            string processName = Marshal.PtrToStringAuto(pProcName);
            string borrowTermDate = Marshal.PtrToStringAuto(pBorrowTermDate);
            string serverUrl = Marshal.PtrToStringAuto(pServerUrl);
            bool saveLicenceSeedFile;
            // saveSeed is checked the same way, and any other value returns -1080.
            if (saveSeed == 0)
            {
                saveLicenceSeedFile = false;
            }
            else if (saveSeed == 1)
            {
                saveLicenceSeedFile = true;
            }
            else
            {
                return -1080;
            }
            // シードファイル保存機能追加
            LicenseStatus licenseStatus;
            // 0 maps to Multi and 1 to Single; any other value returns -1110.
            if (intLicenseStatus == 0)
            {
                licenseStatus = LicenseStatus.Multi;
            }
            else if (intLicenseStatus == 1)
            {
                licenseStatus = LicenseStatus.Single;
            }
            else
            {
                return -1110;
            }
            // On success, Token is assigned again to the value Login already stored.
            CommandResult ret = Login(devKey, appId, user, password, loginType, autoLogoutOnExit, processName, saveLicenceSeedFile, borrowTermDate, serverUrl, licenseStatus);
            if (ret.Status == CommandStatus.Succeed)
            {
                // トークンをメモリに保持しておく
                Token = ret.Token;
            }
            return (int)ret.Status;
        }

        /// <summary>
        /// アクセストークンとリフレッシュトークンを利用してログオンを行います。
        /// </summary>
        /// <param name="pDevkey">開発者キー</param>
        /// <param name="pAppId">アプリケーションID</param>
        /// <param name="pAccessToken">アクセストークン</param>
        /// <param name="pRefreshToken">リフレッシュトークン</param>
        /// <param name="intLoginType">ライセンスタイプ</param>
        /// <param name="autoLogout">アプリケーション終了時自動ログオフ</param>
        /// <param name="pProcName">ライセンス利用プロセス名</param>
        /// <param name="pBorrowTermDate">貸出期限：yyyyMMddHHmm形式</param>
        /// <param name="pServerUrl"></param>
        /// <returns>認証結果</returns>
        [DllExport]
        public static int LoginWithToken(
            IntPtr pDevkey, IntPtr pAppId, IntPtr pAccessToken, IntPtr pRefreshToken,
            int intLoginType, int autoLogout, IntPtr pProcName, IntPtr pBorrowTermDate,
            IntPtr pServerUrl, int intLicenseStatus)
        {
            // Same range checks and codes as the Login export, without the saveSeed check. An
            // empty authWebsiteUrl is passed on.
            string devKey = Marshal.PtrToStringAuto(pDevkey);
            string appId = Marshal.PtrToStringAuto(pAppId);
            string accessToken = Marshal.PtrToStringAuto(pAccessToken);
            string refreshToken = Marshal.PtrToStringAuto(pRefreshToken);
            LoginType loginType;
            if (intLoginType == 0)
            {
                loginType = LoginType.Network;
            }
            else if (intLoginType == 1)
            {
                loginType = LoginType.Standalone;
            }
            else
            {
                return -1050;
            }
            bool autoLogoutOnExit;
            if (autoLogout == 0)
            {
                autoLogoutOnExit = false;
            }
            else if (autoLogout == 1)
            {
                autoLogoutOnExit = true;
            }
            else
            {
                return -1060;
            }
            string processName = Marshal.PtrToStringAuto(pProcName);
            string borrowTermDate = Marshal.PtrToStringAuto(pBorrowTermDate);
            string serverUrl = Marshal.PtrToStringAuto(pServerUrl);
            // シードファイル保存機能追加
            LicenseStatus licenseStatus;
            if (intLicenseStatus == 0)
            {
                licenseStatus = LicenseStatus.Multi;
            }
            else if (intLicenseStatus == 1)
            {
                licenseStatus = LicenseStatus.Single;
            }
            else
            {
                return -1110;
            }
            CommandResult ret = LoginWithToken(devKey, appId, accessToken, refreshToken, loginType, autoLogoutOnExit, processName, borrowTermDate, serverUrl, licenseStatus, "");
            if (ret.Status == CommandStatus.Succeed)
            {
                // トークンをメモリに保持しておく
                Token = ret.Token;
            }
            return (int)ret.Status;
        }

        /// <summary>
        /// 共用ログオンフォーム表示
        /// </summary>
        /// <param name="pDevkey">開発者キー</param>
        /// <param name="pAppId">アプリケーションID</param>
        /// <param name="pTitle">フォーム表示名称</param>
        /// <param name="autoLogout">自動ログオフ　有効・無効</param>
        /// <param name="pServerUrl">ログオン先サーバ</param>
        /// <returns>成功（0）　失敗（0～ ）</returns>
        [DllExport]
        public static int LoginForm(IntPtr pDevkey, IntPtr pAppId, IntPtr pTitle, int autoLogout, IntPtr pServerUrl)
        {
            string devKey = Marshal.PtrToStringAuto(pDevkey);
            string appId = Marshal.PtrToStringAuto(pAppId);
            string title = Marshal.PtrToStringAuto(pTitle);
            string serverUrl = Marshal.PtrToStringAuto(pServerUrl);
            CommandResult ret = LoginForm(devKey, appId, title, (autoLogout != 0), serverUrl);
            if (ret.Status == CommandStatus.Succeed)
            {
                // トークンをメモリに保持しておく
                Token = ret.Token;
            }
            return (int)ret.Status;
        }

        /// <summary>
        /// ログオフ
        /// </summary>
        /// <param name="pToken">ライセンスのトークン</param>
        /// <returns>成功（1）　失敗（0）</returns>
        [DllExport]
        public static int Logout(IntPtr pToken)
        {
            // Only the token is passed, so processName takes its default empty value. Returns 1
            // for success and 0 otherwise.
            string token = Marshal.PtrToStringAuto(pToken);
            return Logout(token) ? 1 : 0;
        }

        /// <summary>
        /// ログオフ
        /// </summary>
        /// <param name="pServerUrl"></param>
        /// <returns></returns>
        [DllExport]
        public static int Deauthentication(IntPtr pServerUrl)
        {
            // Returns 1 when the server session was signed out and 0 for any failure.
            string serverUrl = Marshal.PtrToStringAuto(pServerUrl);
            return Deauthentication(serverUrl) ? 1 : 0;
        }

        /// <summary>
        /// ライセンスの状態を確認する。
        /// </summary>
        /// <param name="pToken">ライセンストークン</param>
        /// <returns>ライセンス状態</returns>
        [DllExport]
        public static int IsLicenseValid(IntPtr pToken)
        {
            // The CommandStatus is returned as its integer value.
            string token = Marshal.PtrToStringAuto(pToken);
            return (int)IsLicenseValid(token);
        }

        /// <summary>
        /// ライセンスの貸出
        /// </summary>
        /// <param name="pToken">ライセンストークン</param>
        /// <param name="pExpireDate">指定日時まで貸し出す</param>
        /// <returns></returns>
        [DllExport]
        public static int BorrowLicense(IntPtr pToken, IntPtr pExpireDate)
        {
            string strToken = Marshal.PtrToStringAuto(pToken);
            // DateTime.Parse uses the current culture and throws on text it cannot parse; nothing
            // here catches that. A value without an offset has Kind Unspecified and is treated as
            // local time when converted to UTC.
            DateTime expireDate = DateTime.Parse(Marshal.PtrToStringAuto(pExpireDate));
            return BorrowLicense(strToken, expireDate) ? 1 : 0;
        }

        /// <summary>
        /// ライセンスの返却
        /// </summary>
        /// <param name="pToken">ライセンストークン</param>
        /// <returns></returns>
        [DllExport]
        public static int ReturnLicense(IntPtr pToken)
        {
            // Returns 1 when the license was returned and 0 for any failure.
            string strToken = Marshal.PtrToStringAuto(pToken);
            return ReturnLicense(strToken) ? 1 : 0;
        }

        /// <summary>
        /// セッションをインポートする
        /// </summary>
        /// <param name="pSessionStr"></param>
        /// <returns></returns>
        [DllExport]
        public static int ImportSession(IntPtr pSessionStr, int autoLogout, IntPtr pProcName, IntPtr pAppId)
        {
            string sessionStr = Marshal.PtrToStringAuto(pSessionStr);
            string processName = Marshal.PtrToStringAuto(pProcName);
            string appId = Marshal.PtrToStringAuto(pAppId);
            // Any non-zero autoLogout counts as true. Returns 1 when the import succeeded.
            return ImportSession(sessionStr, (autoLogout != 0), processName, appId) ? 1 : 0;
        }

        /// <summary>
        /// セッションをエクスポートする
        /// </summary>
        /// <param name="pDevKey">開発者キー</param>
        /// <param name="pAppId">アプリケーションID</param>
        /// <returns>ログオンセッション情報 異常時はログオンセッション情報なし</returns>
        [DllExport]
        public static IntPtr ExportSession(IntPtr pDevKey, IntPtr pAppId)
        {
            string devKey = Marshal.PtrToStringAuto(pDevKey);
            string appId = Marshal.PtrToStringAuto(pAppId);
            // StringToHGlobalAuto allocates unmanaged memory that the caller frees with LocalFree
            // or Marshal.FreeHGlobal, unlike the BSTR getters, which need SysFreeString.
            return Marshal.StringToHGlobalAuto(ExportSession(devKey, appId));
        }

        /// <summary>
        /// シードファイル保存
        /// </summary>
        /// <param name="pDevKey">開発者キー</param>
        /// <param name="pAppId">アプリケーションID</param>
        /// <param name="pUser">メールアドレス</param>
        /// <param name="pPassword">パスワード</param>
        /// <param name="intLoginType">ライセンスタイプ、ネットワーク（0）、スタンドアロン（1）</param>
        /// <param name="pBorrowTermDate">貸出期限：yyyyMMddHHmm形式</param>
        /// <param name="pSeedFilePath">シードファイルパス：未指定の場合は保存ダイアログで指定する</param>
        /// <returns>結果</returns>
        [DllExport]
        public static int SaveSeedFile(
            IntPtr pDevKey, IntPtr pAppId, IntPtr pUser, IntPtr pPassword,
            int intLoginType, IntPtr pBorrowTermDate, IntPtr pSeedFilePath, int intLicenseStatus)
        {
            string devKey = Marshal.PtrToStringAuto(pDevKey);
            string appId = Marshal.PtrToStringAuto(pAppId);
            string user = Marshal.PtrToStringAuto(pUser);
            string password = Marshal.PtrToStringAuto(pPassword);
            // Out-of-range intLoginType or intLicenseStatus values silently keep Network and Multi
            // instead of returning error codes as the Login export does. A successful save returns
            // the FileAuth value, not Succeed.
            LoginType loginType = LoginType.Network;
            if (intLoginType == 0)
            {
                loginType = LoginType.Network;
            }
            if (intLoginType == 1)
            {
                loginType = LoginType.Standalone;
            }
            string borrowTermDate = Marshal.PtrToStringAuto(pBorrowTermDate);
            string seedFilePath = Marshal.PtrToStringAuto(pSeedFilePath);
            // シードファイル保存機能追加
            LicenseStatus licenseStatus = LicenseStatus.Multi;
            if (intLicenseStatus == 0)
            {
                licenseStatus = LicenseStatus.Multi;
            }
            if (intLicenseStatus == 1)
            {
                licenseStatus = LicenseStatus.Single;
            }
            return (int)SaveSeedFile(devKey, appId, user, password, loginType, borrowTermDate, seedFilePath, licenseStatus).Status;
        }

        /// <summary>
        /// バージョンチェック
        /// </summary>
        /// <param name="pAppId">アプリケーションID</param>
        /// <param name="pApplicationFilePath">チェック対象アプリケーションのファイルパス</param>
        /// <param name="pServerUrl"></param>
        /// <returns>1：新しいバージョンあり 0:なし、または未取得</returns>
        [DllExport]
        public static int CheckVersion(IntPtr pAppId, IntPtr pApplicationFilePath, IntPtr pServerUrl)
        {
            // The app ID text must be a decimal integer. int.Parse throws otherwise, and nothing
            // here catches that exception.
            int appId = int.Parse(Marshal.PtrToStringAuto(pAppId));
            string applicationFilePath = Marshal.PtrToStringAuto(pApplicationFilePath);
            string serverUrl = Marshal.PtrToStringAuto(pServerUrl);
            return CheckVersion(appId, applicationFilePath, serverUrl) ? 1 : 0;
        }

        /// <summary>
        /// バージョンチェックして更新
        /// </summary>
        /// <param name="pAppId">アプリケーションID</param>
        /// <param name="pApplicationFilePath">チェック対象アプリケーションのファイルパス</param>
        /// <param name="pServerUrl"></param>
        /// <param name="intIsKillProcess"></param>
        [DllExport]
        public static void Update(IntPtr pAppId, IntPtr pApplicationFilePath, IntPtr pServerUrl, int intIsKillProcess)
        {
            int appId = int.Parse(Marshal.PtrToStringAuto(pAppId));
            string applicationFilePath = Marshal.PtrToStringAuto(pApplicationFilePath);
            string serverUrl = Marshal.PtrToStringAuto(pServerUrl);
            // Only exactly 1 enables killing this process; every other value, 2 included, keeps it
            // running.
            bool isKillProcess = intIsKillProcess == 1;
            Update(appId, applicationFilePath, serverUrl, isKillProcess);
        }

        /// <summary>
        /// バージョンチェック「あれば更新する」
        /// </summary>
        /// <param name="pAppId">アプリケーションID</param>
        /// <param name="pApplicationFilePath">チェック対象アプリケーションのファイルパス</param>
        /// <param name="pServerUrl"></param>
        /// <param name="intIsKillProcess"></param>
        [DllExport]
        public static void CheckVersionAndUpdate(IntPtr pAppName, IntPtr pAppId, IntPtr pApplicationFilePath, IntPtr pServerUrl, int intIsKillProcess)
        {
            // Follows the same parsing rules as the Update export, and the app name is read and
            // passed on.
            int appId = int.Parse(Marshal.PtrToStringAuto(pAppId));
            string appName = Marshal.PtrToStringAuto(pAppName);
            string applicationFilePath = Marshal.PtrToStringAuto(pApplicationFilePath);
            string serverUrl = Marshal.PtrToStringAuto(pServerUrl);
            bool isKillProcess = intIsKillProcess == 1;
            CheckVersionAndUpdate(appName, appId, applicationFilePath, serverUrl, isKillProcess);
        }

        /// <summary>
        /// アクセストークンの取得
        /// </summary>
        /// <param name="pDevkey">開発キー</param>
        /// <param name="pAppId">アプリケーションID</param>
        /// <returns>アクセストークン</returns>
        [DllExport]
        public static IntPtr GetApiAccessToken(IntPtr pDevkey, IntPtr pAppId)
        {
            string devKey = Marshal.PtrToStringAuto(pDevkey);
            string appId = Marshal.PtrToStringAuto(pAppId);
            // Returns HGlobal memory that the caller frees. A failed lookup passes the managed
            // null result straight to StringToHGlobalAuto.
            return Marshal.StringToHGlobalAuto(GetApiAccessToken(devKey, appId));
        }

        /// <summary>
        /// ライセンス情報を取得
        /// </summary>
        /// <param name="pDevkey">開発者キー</param>
        /// <param name="pAppId">アプリケーションID</param>
        /// <returns>応答ステータス</returns>
        [DllExport]
        public static int GetLicense(IntPtr pDevkey, IntPtr pAppId)
        {
            string devKey = Marshal.PtrToStringAuto(pDevkey);
            string appId = Marshal.PtrToStringAuto(pAppId);
            // Must be called before the GetLicense* getters, because it rebuilds the License
            // object they read. It returns only the status.
            return (int)GetLicense(devKey, appId).Status;
        }

        /// <summary>
        /// ライセンス情報の取得 開発者向け製品名(非公開)を取得
        /// </summary>
        /// <returns>ライセンスの開発者向け製品名</returns>
        [DllExport]
        public static IntPtr GetLicenseApplicationName()
        {
            // Each of these getters returns a new BSTR that the caller frees with SysFreeString.
            // Before any GetLicense call the fields are those of a newly constructed License.
            return Marshal.StringToBSTR(License.ApplicationName);
        }

        /// <summary>
        /// ライセンス情報の取得 グレードを取得
        /// </summary>
        /// <returns>ライセンスのグレード</returns>
        [DllExport]
        public static IntPtr GetLicenseGrade()
        {
            return Marshal.StringToBSTR(License.Grade);
        }

        /// <summary>
        /// ライセンス情報の取得 ユーザー名を取得
        /// </summary>
        /// <returns>ライセンスのユーザ名（メールアドレス）</returns>
        [DllExport]
        public static IntPtr GetLicenseUser()
        {
            return Marshal.StringToBSTR(License.User);
        }

        /// <summary>
        /// ライセンス情報の取得 指定したキーのメタデータを取得
        /// </summary>
        /// <returns>存在しない場合は空文字が返ります</returns>
        [DllExport]
        public static IntPtr GetLicenseUserMetadata(IntPtr pKey)
        {
            string key = Marshal.PtrToStringAuto(pKey);
            string value = string.Empty;
            // An unknown key gives an empty string rather than a null pointer.
            if (License.UserMeatadata.ContainsKey(key))
            {
                value = License.UserMeatadata[key];
            }
            return Marshal.StringToBSTR(value);
        }

        /// <summary>
        /// ライセンス情報の有効性を取得
        /// </summary>
        /// <returns>1：有効なライセンス、0：無効またはライセンスを取得していない場合</returns>
        [DllExport]
        public static int GetLicenseIsLicenseValid()
        {
            return License.IsLicenseValid ? 1 : 0;
        }

        /// <summary>
        /// ライセンス情報の取得 ライセンスのタイプ
        /// </summary>
        /// <returns></returns>
        [DllExport]
        public static int GetLicenseType()
        {
            // LicenseType is returned as its underlying integer value.
            return (int)License.LicenseType;
        }

        /// <summary>
        /// ライセンス情報の取得 試用かどうか。
        /// </summary>
        /// <returns></returns>
        [DllExport]
        public static int GetLicenseIsTrial()
        {
            return License.IsTrial ? 1 : 0;
        }

        /// <summary>
        /// ライセンス情報の取得 貸出有効期限を取得
        /// </summary>
        /// <returns>貸出有効期限：yyyyMMddHHmm形式</returns>
        [DllExport]
        public static IntPtr GetLicenseBorrowTermDate()
        {
            return Marshal.StringToBSTR(License.BorrowTermDate);
        }

        /// <summary>
        /// ライセンス情報の取得 使用期限を取得
        /// </summary>
        /// <returns>使用期限：yyyyMMddHHmm形式</returns>
        [DllExport]
        public static IntPtr GetLicenseTermDate()
        {
            return Marshal.StringToBSTR(License.TermDate);
        }

        /// <summary>
        /// ライセンス情報の取得 ライセンス貸出フラグ
        /// </summary>
        /// <returns></returns>
        [DllExport]
        public static int GetLicenseIsAutoAttach()
        {
            return License.IsAutoAttach ? 1 : 0;
        }

        /// <summary>
        /// ライセンス情報の取得 買い切りID
        /// </summary>
        /// <returns></returns>
        [DllExport]
        public static int GetLicensePerpetualLicenseId()
        {
            // Returns -1 when the last GetLicense could not convert the ID.
            return License.PerpetualLicenseId;
        }

        /// <summary>
        /// 試用ファイルの取込
        /// </summary>
        /// <param name="pSessionStr"></param>
        /// <param name="pAppId"></param>
        /// <param name="autoLogout"></param>
        /// <param name="pProcName"></param>
        /// <returns></returns>
        [DllExport]
        public static int Trial(IntPtr pSessionStr, IntPtr pAppId, int autoLogout, IntPtr pProcName, IntPtr pServerUrl)
        {
            string sessionStr = Marshal.PtrToStringAuto(pSessionStr);
            string appId = Marshal.PtrToStringAuto(pAppId);
            string processName = Marshal.PtrToStringAuto(pProcName);
            string serverUrl = Marshal.PtrToStringAuto(pServerUrl);
            // Any non-zero autoLogout counts as true. Returns 1 when the trial was imported.
            return Trial(sessionStr, appId, (autoLogout != 0), processName, serverUrl) ? 1 : 0;
        }

        /// <summary>
        /// 試用ファイルチェック
        /// </summary>
        /// <param name="pSessionStr"></param>
        /// <param name="pAppId"></param>
        /// <returns></returns>
        [DllExport]
        public static int CheckTrial(IntPtr pSessionStr, IntPtr pAppId)
        {
            string sessionStr = Marshal.PtrToStringAuto(pSessionStr);
            string appId = Marshal.PtrToStringAuto(pAppId);
            // Returns TrialState as an integer and refreshes TrialData for the three trial getters
            // below.
            return (int)CheckTrial(sessionStr, appId).TrialState;
        }

        /// <summary>
        /// 試用回数の取得
        /// </summary>
        /// <returns></returns>
        [DllExport]
        public static int GetTrialNumber()
        {
            // Reads the value left by the last CheckTrial, which is the fresh default after a
            // failed check.
            return TrialData.TrialNumber;
        }

        /// <summary>
        /// 試用単位の取得
        /// </summary>
        /// <returns></returns>
        [DllExport]
        public static IntPtr GetTrialTermUnit()
        {
            return Marshal.StringToBSTR(TrialData.TermUnit);
        }

        /// <summary>
        /// 試用期限の取得
        /// </summary>
        /// <returns></returns>
        [DllExport]
        public static IntPtr GetTrialTermDate()
        {
            return Marshal.StringToBSTR(TrialData.TermDate);
        }

        /// <summary>
        /// 他のアプリケーションでログオンしたセッションを利用してログオンを行います。
        /// </summary>
        /// <param name="pDevkey">開発者キー</param>
        /// <param name="pAppId">アプリケーションID</param>
        /// <param name="autoLogout">アプリケーション終了時自動ログオフ</param>
        /// <param name="pProcName">ライセンス利用プロセス名</param>
        /// <param name="pServerUrl">ログオン先サーバ</param>
        /// <returns>ログオン結果</returns>
        [DllExport]
        public static int LoginWithAuthn(
            IntPtr pDevkey, IntPtr pAppId, int intLoginType,
            int autoLogout, IntPtr pProcName, IntPtr pBorrowTermDate,
            IntPtr pServerUrl, int intLicenseStatus)
        {
            // Same range checks and negative codes as the Login export, for login type, auto
            // logout and license status.
            string devKey = Marshal.PtrToStringAuto(pDevkey);
            string appId = Marshal.PtrToStringAuto(pAppId);
            LoginType loginType;
            if (intLoginType == 0)
            {
                loginType = LoginType.Network;
            }
            else if (intLoginType == 1)
            {
                loginType = LoginType.Standalone;
            }
            else
            {
                return -1050;
            }
            bool autoLogoutOnExit;
            if (autoLogout == 0)
            {
                autoLogoutOnExit = false;
            }
            else if (autoLogout == 1)
            {
                autoLogoutOnExit = true;
            }
            else
            {
                return -1060;
            }
            string processName = Marshal.PtrToStringAuto(pProcName);
            string borrowTermDate = Marshal.PtrToStringAuto(pBorrowTermDate);
            string serverUrl = Marshal.PtrToStringAuto(pServerUrl);
            // シードファイル保存機能追加
            LicenseStatus licenseStatus;
            if (intLicenseStatus == 0)
            {
                licenseStatus = LicenseStatus.Multi;
            }
            else if (intLicenseStatus == 1)
            {
                licenseStatus = LicenseStatus.Single;
            }
            else
            {
                return -1110;
            }

            CommandResult ret = LoginWithAuthn(devKey, appId, loginType, autoLogoutOnExit, processName, borrowTermDate, serverUrl, licenseStatus);
            if (ret.Status == CommandStatus.Succeed)
            {
                // トークンをメモリに保持しておく
                Token = ret.Token;
            }
            return (int)ret.Status;
        }

        /// <summary>
        /// 共用ログオンフォーム表示
        /// </summary>
        /// <param name="pDevKey">開発者キー</param>
        /// <param name="pAppId">アプリケーションID</param>
        /// <param name="pTitle">フォーム表示名称</param>
        /// <param name="iAutoLogout">自動ログオフ　有効・無効</param>
        /// <param name="pServerUrl">ログオン先サーバ</param>
        /// <param name="pAuthUrl"></param>
        /// <param name="pFirebaseApiKey"></param>
        /// <returns>成功（0）　失敗（0～ ）</returns>
        [DllExport]
        public static int LoginFormWithDareAuth(IntPtr pDevKey, IntPtr pAppId, IntPtr pTitle, int iAutoLogout, IntPtr pServerUrl, IntPtr pTrialFilePath, IntPtr pAuthUrl, IntPtr pFirebaseApiKey, IntPtr pCopyright)
        {
            string devKey = Marshal.PtrToStringAuto(pDevKey);
            string appId = Marshal.PtrToStringAuto(pAppId);
            string title = Marshal.PtrToStringAuto(pTitle);
            string serverUrl = Marshal.PtrToStringAuto(pServerUrl);
            string trialFilePath = Marshal.PtrToStringAuto(pTrialFilePath);
            string authUrl = Marshal.PtrToStringAuto(pAuthUrl);
            string firebaseApiKey = Marshal.PtrToStringAuto(pFirebaseApiKey);
            string copyright = Marshal.PtrToStringAuto(pCopyright);
            // Any non-zero iAutoLogout enables auto logout. A zero API-key pointer becomes null,
            // which the managed method treats like an empty string and replaces.
            bool autoLogout = iAutoLogout != 0;

            CommandResult ret = LoginFormWithDareAuth(devKey, appId, title, autoLogout, serverUrl, trialFilePath, authUrl, firebaseApiKey, copyright);
            if (ret.Status == CommandStatus.Succeed)
            {
                // トークンをメモリに保持しておく
                Token = ret.Token;
            }
            return (int)ret.Status;
        }

        /// <summary>
        /// 認証中のユーザーのメールアドレスを取得する
        /// </summary>
        /// <param name="pServerUrl"></param>
        /// <returns></returns>
        [DllExport]
        public static IntPtr GetAuthenticatedUserEmail(IntPtr pServerUrl)
        {
            // Returns an HGlobal string that the caller frees. The string is empty when no user or
            // email is found.
            User user = GetAuthenticatedUser(Marshal.PtrToStringAuto(pServerUrl));
            string email = string.Empty;
            if (user != null && user.Email != null)
            {
                email = user.Email;
            }
            return Marshal.StringToHGlobalAuto(email);
        }

        /// <summary>
        /// ブラウザを起動して認証画面を開く
        /// </summary>
        /// <param name="pTitle"></param>
        /// <param name="pServerUrl"></param>
        /// <returns></returns>
        [DllExport]
        public static IntPtr AuthenticationForm(IntPtr pTitle, IntPtr pServerUrl)
        {
            String title = Marshal.PtrToStringAuto(pTitle);
            String serverUrl = Marshal.PtrToStringAuto(pServerUrl);
            AuthenticationResult result = AuthenticationForm(title, serverUrl);
            if (result.Status == CommandStatus.Succeed)
            {
                return Marshal.StringToHGlobalAuto(result.AccessToken);
            }
            return Marshal.StringToHGlobalAuto("");
        }
        /// <summary>
        /// ブラウザを起動して認証画面を開く
        /// </summary>
        /// <param name="pTitle"></param>
        /// <param name="pServerUrl"></param>
        /// <param name="pAuthUrl"></param>
        /// <param name="pFirebaseApiKey"></param>
        /// <returns></returns>
        [DllExport]
        public static IntPtr AuthenticationFormWithDareAuth(IntPtr pTitle, IntPtr pServerUrl, IntPtr pAuthUrl, IntPtr pFirebaseApiKey, IntPtr pCopyright)
        {
            String title = Marshal.PtrToStringAuto(pTitle);
            String serverUrl = Marshal.PtrToStringAuto(pServerUrl);
            String authUrl = Marshal.PtrToStringAuto(pAuthUrl);
            String firebaseApiKey = Marshal.PtrToStringAuto(pFirebaseApiKey);
            String copyright = Marshal.PtrToStringAuto(pCopyright);
            AuthenticationResult result = AuthenticationFormWithDareAuth(title, serverUrl, authUrl, firebaseApiKey, copyright);
            if (result.Status == CommandStatus.Succeed)
            {
                return Marshal.StringToHGlobalAuto(result.AccessToken);
            }
            return Marshal.StringToHGlobalAuto("");
        }

        #endregion DllExport公開関数
    }
}
