/*
 * Client for a licensing runtime that runs as a separate process and answers one-line text
 * commands over a local named pipe. Most public methods first call CheckPribedex, which starts the
 * runtime if its process is absent and waits for it. They then build a space-separated command,
 * send it through SendCommand, and read the leading integer of the reply with GetReturnCode, where
 * 0 means success and further fields follow. Successful logins can start a single watchdog that
 * polls the runtime and closes or kills this application when the session is no longer confirmed.
 * The static Token field is shared by the watchdog, the login paths and the FX_ exports, which
 * wrap the managed methods for native callers and return ints or unmanaged strings.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.IO;
using RGiesecke.DllExport;
using System.Security.Principal;
using System.Threading;
using System.Diagnostics;
using Microsoft.Win32;
using System.Windows.Forms;
using System.IO.Pipes;
using System.Security.AccessControl;
using bridavex;


namespace Pribedex
{
    /// <summary>
    /// All members are static, so the pipe name, the watchdog flag and Token are shared by every
    /// caller in the process.
    /// </summary>
    public static class PribedexCommand
    {
        #region PRIVATE VARIABLES

        // Window Message
        private static uint WM_CLOSE = 0x10;

        // Named Pipe
        private const string ServerName = "PribedexRuntimeService2";

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// SendMessage is synchronous, so when KillProcess delivers WM_CLOSE the call returns only
        /// after the window procedure has handled the message.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Brings this process's main window to the front just before WM_CLOSE is sent to it.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern Boolean SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Sends one command line over the pipe and returns the whole reply, or an empty string
        /// when no connection is made within one second. The reply is read until the server closes
        /// its end, so each call opens one connection for one command. Callers tell "no answer"
        /// from an answer through GetReturnCode, which maps an empty reply to -1.
        /// </summary>
        private static string SendCommand(string cmd)
        {
            // Only the first space-separated word is logged, so arguments such as passwords and
            // tokens do not reach the log from here.
            SdkLog.WriteInfo("[PribedexCommand] SendCommand 1: " + cmd.Split(' ')[0]);

            string res = string.Empty;

            // "." is the local machine, and the Impersonation level lets the server act under the
            // caller's Windows identity.
            using (NamedPipeClientStream np = new NamedPipeClientStream(".", ServerName, PipeDirection.InOut, PipeOptions.None, System.Security.Principal.TokenImpersonationLevel.Impersonation))
            {
                // Connect waits at most 1000 ms, and a timeout or any other connect error is
                // logged and becomes an empty reply instead of an exception.
                try
                {
                    SdkLog.WriteInfo("[PribedexCommand] SendCommand 2:");
                    // サーバーに接続
                    np.Connect(1000);
                }
                catch (Exception ex)
                {
                    SdkLog.WriteInfo("[PribedexCommand] SendCommand 3: " + ex.Message);

                    return res;
                }

                SdkLog.WriteInfo("[PribedexCommand] SendCommand 4:");

                StreamWriter writer = new StreamWriter(np);
                StreamReader reader = new StreamReader(np);
                // AutoFlush pushes the command into the pipe as soon as WriteLine returns. Without
                // it the text could stay in the writer's buffer while ReadToEnd waits for a reply.
                writer.AutoFlush = true;

                // 送受信処理
                // サーバーにデータを送信
                writer.WriteLine(cmd);

                // 受信
                res = reader.ReadToEnd();
            }

            return res;
        }

        /// <summary>
        /// Reads the status code from the first space-separated word of a reply. A null or empty
        /// reply gives -1, and a first word that is not an integer leaves rt at 0, because
        /// int.TryParse writes 0 on failure. For example, "0 abc" gives 0, "-101 x" gives -101 and
        /// "OK x" gives 0.
        /// </summary>
        private static int GetReturnCode(string res)
        {
            if (string.IsNullOrEmpty(res))
            {
                return -1;
            }

            int rt = 0;
            string[] careges = res.Split(' ');

            if (careges.Length == 0)
            {
                return rt;
            }

            int.TryParse(careges[0], out rt);

            return rt;
        }

        /// <summary>
        /// Makes sure the runtime process is running, launching it if needed, and returns false
        /// when it cannot be found or does not answer in time. Launch order: the shortcut in the
        /// all-users Programs menu, else a batch file in the install folder recorded in the
        /// uninstall registry, else the user is asked to install and the method fails.
        /// </summary>
        private static bool CheckPribedex()
        {
            SdkLog.WriteInfo("[PribedexCommand] CheckPribedex 1:");

            if (CheckPribedexProcess())
            {
                return true;
            }

            SdkLog.WriteInfo("[PribedexCommand] CheckPribedex 2:");

            // B-riteを起動する
            string pribedexExePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), "B-rite Runtime.lnk");

            SdkLog.WriteInfo("[PribedexCommand] CheckPribedex 3:");

            // A missing shortcut is not final, because the uninstall registry is consulted for the
            // install folder next.
            if (!File.Exists(pribedexExePath))
            {
                // レジストリ上に情報がなければ停止する
                string runtimeInstall = FindServiceInstall("B-rite Runtime");
                if (string.IsNullOrEmpty(runtimeInstall))
                {
                    // Choosing Yes opens the vendor site in the default browser; either way the
                    // call fails, because nothing was started.
                    var result = MessageBox.Show("B-riteをインストールして下さい。B-riteのWebサイトを開きます。"
                        ,  "確認"
                        , MessageBoxButtons.YesNo
                        , MessageBoxIcon.Information);
                    if (result == DialogResult.Yes)
                    {
                        System.Diagnostics.Process.Start("https://www.runtime-vendor.example/");
                    }

                    return false;
                }
                else
                {
                    pribedexExePath = Path.Combine(runtimeInstall, "manual_start.bat");
                }
            }

            SdkLog.WriteInfo("[PribedexCommand] CheckPribedex 4:");

            // Process.Start opens the path through the shell, so either a shortcut or a batch file
            // can be launched.
            Process.Start(pribedexExePath);

            // Runtimeが使用可能になるまで待つ
            int maxWatiSec = 10;
            // Polls once per second. The counter runs from 1 to 10 with a sleep and a ping each
            // time, and on the 11th pass 10 < 11 ends the wait, so the runtime gets about ten
            // seconds and at most ten pings.
            int watiCounter = 0;
            do
            {
                watiCounter++;

                if (maxWatiSec < watiCounter)
                {
                    return false;
                }

                // PingToApi is called with false so it does not re-enter CheckPribedex while the
                // runtime is still starting; the wait ends only when the runtime replies with code
                // 0.
                Thread.Sleep(1000);
            } while (!PingToApi(false, ""));

            SdkLog.WriteInfo("[PribedexCommand] CheckPribedex 5:");

            return true;
        }

        /// <summary>
        /// Looks for an uninstall entry whose DisplayName equals appName exactly and returns its
        /// InstallLocation, and the first matching subkey wins. Returns null when the Uninstall key
        /// cannot be opened or no entry matches.
        /// </summary>
        private static string FindServiceInstall(string appName)
        {
            // １）[64Bit], [32Bit]に関わらず多くのアプリケーションのアンインストール情報が記載されているパス
            string uninstallPath = @"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";

            // 次に個々のパスにあるkeyの中から必要な情報をチェック
            RegistryKey key = Registry.LocalMachine.OpenSubKey(uninstallPath);
            if (key != null)
            {
                string[] uninstlallList = key.GetSubKeyNames();
                foreach (String keyName in uninstlallList)
                {
                    RegistryKey uninstallBaseKey = Registry.LocalMachine.OpenSubKey(uninstallPath + @"\" + keyName);
                    // Entries without a DisplayName are skipped rather than compared.
                    if (uninstallBaseKey.GetValue("DisplayName") != null)
                    {
                        string displayName = uninstallBaseKey.GetValue("DisplayName").ToString();
                        if (displayName == appName)
                        {
                            return uninstallBaseKey.GetValue("InstallLocation").ToString();
                        }
                    }
                }

                return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// True when at least one process with the runtime's process name exists, whatever its
        /// session or user. It does not check that the pipe answers.
        /// </summary>
        private static bool CheckPribedexProcess()
        {
            SdkLog.WriteInfo("[PribedexCommand] CheckPribedexProcess 1:");

            Process[] preProcess = Process.GetProcessesByName("PribedexRuntime2");
            if (preProcess.Length != 0)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region PUBLICK VARIABLES
        public static bool FileAuth { get; private set; } = false;
        /// <summary>
        /// Captured once, when the class is first used, as the name of the current Windows
        /// identity. It is sent as a field in the session commands, so every command from this
        /// process carries that same user name.
        /// </summary>
        private static string WinUser = WindowsIdentity.GetCurrent().Name;

        /// <summary>
        /// ネットワーク認証失敗時のメッセージ表示のON、OFF
        /// </summary>
        public static bool ShowLoginErrorMessage { get; set; } = false;

        #endregion

        #region PUBLICK METHODS
        /// <summary>
        /// B-riteのバージョンを取得する
        /// </summary>
        /// <returns></returns>
        public static string GetVersion()
        {
            SdkLog.WriteInfo("[PribedexCommand] GetVersion 1:");

            if (!CheckPribedex())
            {
                return "";
            }

            SdkLog.WriteInfo("[PribedexCommand] GetVersion 2:");

            string res = SendCommand("GetVersion");
            if (string.IsNullOrEmpty(res))
            {
                SdkLog.WriteInfo("[PribedexCommand] GetVersion 3:");

                return "";
            }

            SdkLog.WriteInfo("[PribedexCommand] GetVersion 4:");

            // A reply that is present but has a non-zero code is logged with the code and returns
            // an empty string, the same as no reply.
            int code = GetReturnCode(res);
            if (code == 0)
            {
                SdkLog.WriteInfo("[PribedexCommand] GetVersion 5:");

                // The success reply is "0 <version>" and the second field is returned, so "0 X"
                // gives "X".
                string[] ret = res.Split(' ');

                return ret[1];
            }
            else
            {
                SdkLog.WriteInfo($"[PribedexCommand] GetVersion 6: {code}");

                return "";
            }
        }

        /// <summary>
        /// Sends the message text after the command word and discards the reply, so the caller
        /// never learns whether it arrived.
        /// </summary>
        public static void Echo(string msg)
        {
            if (!CheckPribedex())
            {
                return;
            }

            SendCommand("Echo " + msg);
        }

        /// <summary>
        /// Runtime疎通確認
        /// </summary>
        /// <returns></returns>
        public static bool Ping(bool doCheckPribedex = true)
        {
            SdkLog.WriteInfo("[PribedexCommand] Ping 1: ");

            if (!CheckPribedex())
            {
                return false;
            }

            SdkLog.WriteInfo("[PribedexCommand] Ping 2: ");

            string res = SendCommand("GetVersion");

            SdkLog.WriteInfo("[PribedexCommand] Ping 3: ");

            // Any non-empty reply to GetVersion counts as reachable; the status code is not
            // examined, so a runtime that answers with an error code still yields true.
            if (string.IsNullOrEmpty(res))
            {
                SdkLog.WriteInfo("[PribedexCommand] Ping 4: " + res);

                return false;
            }
            else
            {
                SdkLog.WriteInfo("[PribedexCommand] Ping 5: ");

                return true;
            }
        }

        /// <summary>
        /// Asks the runtime to reach the license server. doCheckPribedex is sent as "True" or
        /// "False" inside the command text as well as deciding whether the runtime is started
        /// first.
        /// </summary>
        public static bool PingToApi(bool doCheckPribedex, string serverUrl)
        {
            if (doCheckPribedex)
            {
                if (!CheckPribedex())
                {
                    return false;
                }
            }

            // With an empty serverUrl the line ends after the flag and a space; the result is true
            // only for code 0.
            string res = SendCommand($"Ping {doCheckPribedex} {serverUrl}");

            if (string.IsNullOrEmpty(res))
            {
                return false;
            }

            if (GetReturnCode(res) == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Asks the runtime to revive a stored session for this Windows user and process name. The
        /// success reply is "0 &lt;token&gt; &lt;user&gt;"; both fields are copied into the result
        /// and, when aloTheEndOfProc is true, the watchdog starts on the token. A success reply
        /// with fewer fields throws an index error, which the catch turns into Failed.
        /// </summary>
        public static CommandResult RestoreSession(string devKey, string appId, string appIdPermanent = "", bool aloTheEndOfProc = true, string procName = "")
        {
            SdkLog.WriteInfo("[PribedexCommand] RestoreSession 1:");

            CommandResult ret = new CommandResult(devKey, appId);

            if (!CheckPribedex())
            {
                ret.Status = CommandStatus.Failed;
                return ret;
            }

            // An empty procName is replaced by this process's name, so the command always carries
            // a process name.
            if(string.IsNullOrEmpty(procName))
            {
                // 呼出し元プロセス名を指定しなければ自身のプロセス名を設定する
                SdkLog.WriteInfo("[PribedexCommand] Login 3: ");

                procName = Process.GetCurrentProcess().ProcessName;
            }

            SdkLog.WriteInfo("[PribedexCommand] RestoreSession 2:");

            // An empty appIdPermanent still takes its place as an empty field between two spaces.
            string res = SendCommand($"Restore {devKey} {appId} {appIdPermanent} {WinUser} {procName} {aloTheEndOfProc}");
            if (string.IsNullOrEmpty(res))
            {
                SdkLog.WriteInfo("[PribedexCommand] RestoreSession 3:");

                ret.Status = CommandStatus.Failed;
                return ret;
            }

            try
            {
                SdkLog.WriteInfo("[PribedexCommand] RestoreSession 4:");

                int code = GetReturnCode(res);
                if (code == 0)
                {
                    SdkLog.WriteInfo("[PribedexCommand] RestoreSession 5:");

                    ret.Status = CommandStatus.Succeed;
                    ret.Token = res.Split(' ')[1];
                    ret.User = res.Split(' ')[2];

                    if (aloTheEndOfProc)
                    {
                        StartWatchdog(ret.Token);
                    }
                }
                else
                {
                    SdkLog.WriteInfo($"[PribedexCommand] RestoreSession 6: {code}");
                    ret.Status = CommandStatus.Failed;
                }
            }
            catch (Exception e)
            {
                SdkLog.WriteError("[PribedexCommand] RestoreSession 7: " + e.Message);

                ret.Status = CommandStatus.Failed;
            }

            return ret;
        }


        /// <summary>
        /// Sends credentials to the runtime and maps the reply code onto a CommandResult whose
        /// Status starts as Failed. Status changes only on success (Succeed) or when a seed file is
        /// saved (FileAuth). Code 0 carries the token, 1 means network authentication failed and
        /// carries a seed for offline activation, and -100 and -101 are further failures. Each
        /// failure can show a message box when ShowLoginErrorMessage is set.
        /// </summary>
        public static CommandResult Login(string devKey, string appId, string user, string password, LoginType loginType = LoginType.Network, bool aloTheEndOfProc = true, string aloProcName = "", bool saveSeed = false, string borrowTermDate = "", string serverUrl = "")
        {
            SdkLog.WriteInfo("[PribedexCommand] Login 1: " + appId);
            CommandResult ret = new CommandResult(devKey, appId);

            ret.Status = CommandStatus.Failed;

            if (!CheckPribedex())
            {
                return ret;
            }

            // User and password are wrapped in double quotes in the command line, so a quote
            // inside either would end the field early; such input is refused before anything is
            // sent.
            if (!string.IsNullOrEmpty(user) && 0 <= user.IndexOf("\""))
            {
                SdkLog.WriteWarning("[PribedexCommand] Login 1-1:");
                return ret;
            }

            if (!string.IsNullOrEmpty(password) && 0 <= password.IndexOf("\""))
            {
                SdkLog.WriteWarning("[PribedexCommand] Login 1-2:");
                return ret;
            }

            SdkLog.WriteInfo("[PribedexCommand] Login 2: ");

            if (string.IsNullOrEmpty(aloProcName))
            {
                // 呼出し元プロセス名を指定しなければ自身のプロセス名を設定する
                SdkLog.WriteInfo("[PribedexCommand] Login 3: ");

                aloProcName = Process.GetCurrentProcess().ProcessName;
            }

            SdkLog.WriteInfo($"[PribedexCommand] Login 4: {loginType}");

            // The command carries both the numeric LoginType and a separate code: "2" for
            // Permanent and "1" for every other type.
            var loginTypeCode = (LoginType.Permanent == loginType) ? "2" : "1";
            string res = SendCommand($"Login {devKey} {appId} \"{user}\" \"{password}\" {(int)loginType} {aloTheEndOfProc} {aloProcName} {loginTypeCode} {WinUser} {borrowTermDate} {serverUrl}");

            if (string.IsNullOrEmpty(res))
            {
                SdkLog.WriteInfo("[PribedexCommand] Login 5:");

                return ret;
            }

            try
            {
                SdkLog.WriteInfo("[PribedexCommand] Login 6:");

                int code = GetReturnCode(res);
                if (code == 0)
                {
                    SdkLog.WriteInfo("[PribedexCommand] Login 7:");

                    ret.Status = CommandStatus.Succeed;
                    ret.Token = res.Split(' ')[1];
                    // User comes from the argument, not from the reply; only the token is read,
                    // from field 1.
                    ret.User = user;


                    // With the watchdog running, this process is closed later if the runtime stops
                    // confirming the stored token.
                    if (aloTheEndOfProc)
                    {
                        StartWatchdog(ret.Token);
                    }
                }
                else if (code == 1)
                {
                    SdkLog.WriteInfo("[PribedexCommand] Login 8:");

                    if(ShowLoginErrorMessage)
                    {
                        string errMsg = "ネットワーク認証に失敗しました。ネットワークの設定を確認してください。";
                        if(saveSeed)
                        {
                            errMsg += "オフライン認証用ファイルを出力します。";
                        }
                        System.Windows.Forms.MessageBox.Show(errMsg, "失敗", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }

                    // The seed is written only if the user confirms the save dialog, and
                    // cancelling leaves Status as Failed. SaveFileDialog needs an STA thread; on
                    // other threads ShowDialog throws, and the catch below reports Failed.
                    if (saveSeed)
                    {
                        string seed = res.Split(' ')[1];
                        SaveFileDialog sfd = new SaveFileDialog();
                        sfd.Title = "アクティベートファイル保存";

                        // The suggested file name is the user name plus ".seed".
                        sfd.FileName = user + ".seed";
                        sfd.Filter = "seedファイル(*.seed)|*.seed";
                        if (sfd.ShowDialog() == DialogResult.OK)
                        {
                            using (Stream s = sfd.OpenFile())
                            {
                                using (StreamWriter w = new StreamWriter(s))
                                {
                                    w.Write(seed);
                                }
                            }
                            ret.Status = CommandStatus.FileAuth;
                        }
                    }
                }
                else if (code == -100)
                {
                    // Code -100 keeps Status as Failed; it differs from the other failure codes
                    // only in the message shown.
                    SdkLog.WriteInfo("[PribedexCommand] Login 9-2:");

                    if (ShowLoginErrorMessage)
                    {
                        System.Windows.Forms.MessageBox.Show("ネットワーク認証に失敗しました。ユーザーが存在しないか、パスワードが間違っています。もしくはロールの権限がありません。", "失敗", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }
                else if (code == -101)
                {
                    SdkLog.WriteInfo("[PribedexCommand] Login 9-3:");

                    if (ShowLoginErrorMessage)
                    {
                        System.Windows.Forms.MessageBox.Show("ネットワーク認証に失敗しました。有効期間内のライセンスが存在しません。", "失敗", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }
                else
                {
                    // Any other code ends here with a generic message and Status still Failed.
                    SdkLog.WriteInfo("[PribedexCommand] Login 9-3:");

                    if (ShowLoginErrorMessage)
                    {
                        System.Windows.Forms.MessageBox.Show("認証に失敗しました。", "失敗", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception e)
            {
                // Index errors from a reply without field 1, and I/O errors from writing the seed,
                // end here as Failed.
                SdkLog.WriteError("[PribedexCommand] Login 10: " + e.Message);

                ret.Status = CommandStatus.Failed;
            }

            return ret;
        }


        /// <summary>
        /// ログインフォーム動作
        /// </summary>
        /// <param name="devKey"></param>
        /// <param name="appId"></param>
        public static CommandResult LoginForm(string devKey, string appId, string title = "", bool aloTheEndOfProc = false, bool switchApp = false, string appIdPermanent = "")
        {
            // Shows the login UI in a separate helper process and exchanges data with it through a
            // shared-memory block named by a fresh GUID. The helper's path is read from another
            // shared-memory entry and the arguments go on its command line. Its reply is read back
            // from the GUID block as "user password token [appId]", and an empty token is filled
            // in through RestoreSession.
            SdkLog.WriteInfo("[PribedexCommand] LoginForm 1: " + appId + " " + appIdPermanent);

            CommandResult ret = new CommandResult(devKey, appId);

            try
            {
                Process proc = Process.GetCurrentProcess();
                string guid = bridavex.Util.GetGUID();
                // Arguments are passed by position: GUID, dev key, app ID, title, aloTheEndOfProc
                // as "True"/"False", this process's name, switchApp as "True"/"False", and the
                // permanent app ID.
                string[] parameters = { guid, devKey, appId, title, aloTheEndOfProc.ToString(), proc.ProcessName, switchApp.ToString(), appIdPermanent };

                if (!CheckPribedex())
                {
                    ret.Status = CommandStatus.Failed;
                    return ret;
                }

                // 5 * 1024 = 5120 bytes are reserved under the GUID name; the block is created
                // before the helper starts and read after StartProcess returns.
                ShareMemory.Create(guid, 1024 * 5);

                var res = bridavex.Util.StartProcess(ShareMemory.ReadString("PribedexEmLogin2"), parameters, true);
                var res_args = ShareMemory.ReadString(guid);

                // A non-zero result from StartProcess is reported as Cancel, not as Failed.
                if (res != 0)
                {
                    SdkLog.WriteInfo("[PribedexCommand] LoginForm 2:");

                    ret.Status = CommandStatus.Cancel;
                    return ret;
                }

                SdkLog.WriteInfo("[PribedexCommand] LoginForm 3:");

                bridavex.ShareMemory.Release(guid);

                // For example, the reply "u1 p1 t1 A2" gives user "u1", password "p1" and token
                // "t1"; with switchApp the result is rebuilt for app "A2".
                string[] results = res_args.Split(' ');

                if (results.Length < 3)
                {
                    SdkLog.WriteInfo("[PribedexCommand] LoginForm 4:");
                    ret.Status = CommandStatus.Cancel;
                    return ret;
                }

                // アプリケーションID切替ならば
                if (switchApp && results.Length > 3)
                {
                    // The rebuilt result carries the app ID the helper returned; anything set on
                    // the previous object is dropped.
                    SdkLog.WriteInfo("[PribedexCommand] LoginForm 5:");
                    ret = new CommandResult(devKey, results[3]);
                }

                SdkLog.WriteInfo("[PribedexCommand] LoginForm 6:");

                string user = results[0];
                string password = results[1];
                string token = results[2];

                // An empty token means the helper returned no token, so RestoreSession is asked
                // for one, using the appId passed in rather than a switched one.
                if (token == null || token.Length == 0)
                {
                    ret.Token = RestoreSession(devKey, appId, appIdPermanent, aloTheEndOfProc, proc.ProcessName).Token;
                    ret.Status = CommandStatus.Succeed;
                    ret.User = user;
                    ret.Password = password;
                }
                else
                {
                    ret.Status = CommandStatus.Succeed;
                    ret.Token = token;
                    ret.User = user;
                    ret.Password = password;
                }

                SdkLog.WriteInfo("[PribedexCommand] LoginForm 7:");

                // RestoreSession may already have started the watchdog, and StartWatchdog ignores
                // a second call.
                if (aloTheEndOfProc)
                {
                    StartWatchdog(ret.Token);
                }

                SdkLog.WriteInfo("[PribedexCommand] LoginForm 8:");
            }
            catch (Exception e)
            {
                // Failures here also keep the exception text in LastErrorMsg.
                SdkLog.WriteError("[PribedexCommand] LoginForm 9: " + e.Message);

                ret.Status = CommandStatus.Failed;
                ret.LastErrorMsg = e.Message;

                return ret;
            }

            return ret;
        }

        /// <summary>
        /// ログアウト
        /// </summary>
        /// <returns></returns>
        public static bool Logout(string token, string aloProcName = "")
        {
            try
            {
                SdkLog.WriteInfo("[PribedexCommand] Logout 1:");

                if (!CheckPribedex())
                {
                    return false;
                }

                SdkLog.WriteInfo("[PribedexCommand] Logout 2:");

                if (string.IsNullOrEmpty(aloProcName))
                {
                    // 呼出し元プロセス名を指定しなければ自身のプロセス名を設定する
                    SdkLog.WriteInfo("[PribedexCommand] Logout 2-1: ");

                    aloProcName = Process.GetCurrentProcess().ProcessName;
                }

                // An empty reply maps to -1 in GetReturnCode, so a lost connection returns false.
                string res = SendCommand("Logout " + token + " " + aloProcName);

                if (GetReturnCode(res) == 0)
                {
                    SdkLog.WriteInfo("[PribedexCommand] Logout 3:");

                    return true;
                }

            }
            catch (Exception ex)
            {
                SdkLog.WriteError("[PribedexCommand] Logout 4: " + ex.Message);
            }

            return false;
        }

        private static bool WatchStarted = false;
        /// <summary>
        /// Shared by the watchdog, the login paths and the FX_ exports; FX_GetToken returns
        /// whatever is stored here.
        /// </summary>
        private static string Token = "";

        /// <summary>
        /// Starts the single watchdog on the first call and records the token it checks; later
        /// calls return at once, even with a different token. The FX_ exports also assign Token, so
        /// the watchdog checks whichever token was stored last. The timer's callback runs Watchdog
        /// each time it fires.
        /// </summary>
        private static void StartWatchdog(string token)
        {
            if (WatchStarted)
            {
                return;
            }

            WatchStarted = true;
            Token = token;

            WatchdogTimer timer = new WatchdogTimer(1000, () =>
            {
                Watchdog();
            });

            timer.Start();
        }

        /// <summary>
        /// Closes this application when the runtime process is gone, or when either check on Token
        /// fails. AskS and PingSession are both sent on every tick, and the condition reduces to
        /// "either code is non-zero": codes 0 and -1 (no reply) still lead to KillProcess.
        /// </summary>
        private static void Watchdog()
        {
            // KillProcess returns as soon as its work is queued, so the checks below still run on
            // this tick.
            if (!CheckPribedexProcess())
            {
                KillProcess();
            }

            var sres = SendCommand($"AskS {Token}");
            var pres = SendCommand($"PingSession {Token}");

            int scode = GetReturnCode(sres);
            int pcode = GetReturnCode(pres);

            if (scode != 0 || (scode == 0 && pcode != 0))
            {
                KillProcess();
            }
        }

        /// <summary>
        /// Shuts this application down on a background task. If the process has a main window, the
        /// window is brought forward and sent WM_CLOSE, and the window's own handling decides what
        /// follows. If it has none, the task polls once a second for up to three minutes over the
        /// processes that share this process's name. It stops when none remain, kills those with
        /// the same executable path when none of them has a main window, and otherwise keeps
        /// waiting.
        /// </summary>
        private static void KillProcess()
        {
            SdkLog.WriteInfo("[PribedexCommand] KillProcess 1:");

            Task.Factory.StartNew(() =>
            {
                // ウインドウが閉じられたことがあるかどうか
                bool closed = false;

                Process proc = Process.GetCurrentProcess();
                if (proc.MainWindowHandle == IntPtr.Zero)
                {
                    closed = true;
                }
                else
                {
                    IntPtr hwnd = proc.MainWindowHandle;
                    SetForegroundWindow(hwnd);

                    SendMessage(hwnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                }

                if (closed)
                {
                    DateTime cur = DateTime.Now;
                    while (true)
                    {
                        // ロック完了までループ
                        var procList = Process.GetProcessesByName(proc.ProcessName);
                        // notVisibled is true when some process has no main window, and
                        // existVisibled when some process has one; both false means the list is
                        // empty.
                        bool notVisibled = procList.Any(x => x.MainWindowHandle == IntPtr.Zero);
                        bool existVisibled = procList.Any(x => x.MainWindowHandle != IntPtr.Zero);

                        if (!notVisibled && !existVisibled)
                        {
                            // 可視ウインドウが１つも無い
                            break;
                        }

                        // Only processes started from the same executable file are killed, so
                        // other programs with the same name are left alone; the current process is
                        // among those killed, which ends the loop.
                        if (!existVisibled && notVisibled)
                        {
                            // 可視ウインドウが１つも無いので、自身のプロセス名でForce
                            foreach (var p in procList)
                            {
                                if (p.MainModule.FileName.Equals(proc.MainModule.FileName))
                                {
                                    p.Kill();
                                }
                            }
                        }

                        // The three-minute limit ends the loop while some process of this name
                        // still shows a window, without killing it.
                        if ((DateTime.Now - cur) > TimeSpan.FromMinutes(3))
                        {
                            // 長時間応答がなければ、自然に消えることを期待しループを抜ける
                            break;
                        }

                        System.Threading.Thread.Sleep(1000);
                    }
                }
            });
        }

        /// <summary>
        /// ライセンス認証されているかどうかをチェック
        /// </summary>
        /// <returns></returns>
        public static bool IsLicenseValid(string token)
        {
            try
            {
                if (!CheckPribedex())
                {
                    return false;
                }

                // "Ask <token>" succeeds only on code 0; any exception, including one from the
                // pipe, is swallowed and reported as false.
                if (GetReturnCode(SendCommand("Ask " + token)) == 0)
                {
                    return true;
                }

            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// 現在のセッション情報を削除
        /// </summary>
        /// <returns></returns>
        public static bool DeleteSession(string devKey, string appId)
        {
            try
            {
                if (!CheckPribedex())
                {
                    return false;
                }

                // The session is identified by dev key, app ID and the Windows user captured in
                // WinUser.
                if (GetReturnCode(SendCommand("DeleteSession " + devKey + " " + appId + " " + WinUser)) == 0)
                {
                    return true;
                }

            }
            catch
            {
            }

            return false;
        }

        public static string SwitchApplication(string devKey, string appId, string user, string password, string serverUrl = "")
        {
            try
            {
                if (!CheckPribedex())
                {
                    return string.Empty;
                }

                // The command is a plain space-joined line, so with an empty serverUrl it ends in
                // a trailing space.
                var res = SendCommand("SwitchApp " + devKey + " " + appId + " " + user + " " + password + " " + WinUser + " " + serverUrl);

                if (GetReturnCode(res) == 0)
                {
                    // An empty separator array makes Split break on any whitespace. The result is
                    // everything after the code and one separator, so "0 A B" returns "A B".
                    String[] retExportData = res.Split(new char[0]);
                    if (2 <= retExportData.Length)
                    {
                        return res.Substring(retExportData[0].Length + 1);
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }
            catch
            {
                return string.Empty;
            }

            return string.Empty;
        }


        public static string GetSession(string devKey, string appId)
        {
            try
            {
                if (!CheckPribedex())
                {
                    return string.Empty;
                }

                var res = SendCommand("GET " + devKey + " " + appId + " " + WinUser);
                if (GetReturnCode(res) == 0)
                {
                    String[] retExportData = res.Split(new char[] { ' ' });
                    if (2 <= retExportData.Length)
                    {
                        // The payload after the code is decrypted with DataConverter before it is
                        // returned, so "0 XYZ" yields Decrypt("XYZ"); a decryption exception is
                        // caught and gives an empty string.
                        return bridavex.DataConverter.Decrypt(res.Substring(retExportData[0].Length + 1));
                    }
                }
            }
            catch
            {
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// セッション情報の一覧を取得
        /// </summary>
        /// <returns></returns>
        public static string ListSessions()
        {
            try
            {
                if (!CheckPribedex())
                {
                    return string.Empty;
                }

                var res = SendCommand("LIST " + WinUser);
                if (GetReturnCode(res) == 0)
                {
                    String[] retExportData = res.Split(new char[] { ' ' });
                    if (2 <= retExportData.Length)
                    {
                        // Same reply handling as GetSession, applied to the session list for the
                        // current Windows user.
                        return bridavex.DataConverter.Decrypt(res.Substring(retExportData[0].Length + 1));
                    }
                }
            }
            catch
            {
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// セッション情報が１つでもあるかどうか
        /// </summary>
        /// <returns></returns>
        public static bool HasSessions(bool validOnly = true)
        {
            try
            {
                if (!CheckPribedex())
                {
                    return false;
                }

                // validOnly is sent as 1 or 0. The reply "0 1" means at least one session; any
                // other second field, a missing field or a failed parse gives false.
                int validFlag = validOnly ? 1 : 0;
                var res = SendCommand($"ANY {validFlag} {WinUser}");
                if (GetReturnCode(res) == 0)
                {
                    String[] retExportData = res.Split(new char[] { ' ' });
                    if (2 <= retExportData.Length)
                    {
                        int state;
                        if (int.TryParse(retExportData[1], out state))
                        {
                            return state == 1;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        public static bool PutFile(string content, string dirPath, string fileName, bool willOverwrite)
        {
            try
            {
                if (!CheckPribedex())
                {
                    return false;
                }

                // Content, directory and file name are each encrypted separately and sent as three
                // fields, followed by the overwrite flag 1 or 0.
                string encContent = bridavex.DataConverter.Encrypt(content);
                string encpath = bridavex.DataConverter.Encrypt(dirPath);
                string encname = bridavex.DataConverter.Encrypt(fileName);
                int w = willOverwrite ? 1 : 0;


                var res = SendCommand($"PUTFILE {encContent} {encpath} {encname} {w}");
                if (GetReturnCode(res) == 0)
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }

            return false;

        }

        public static bool SwitchStandalone(string token, DateTime expireDate)
        {
            try
            {
                if (!CheckPribedex())
                {
                    return false;
                }

                // The date is formatted by bridavex.Util.ToDateString, so it has to stay in a form
                // the runtime accepts.
                string expireDateStr = bridavex.Util.ToDateString(expireDate);
                // An empty reply and a non-zero code both give false; only code 0 is success.
                string res = SendCommand("SWLICSA " + token + " " + expireDateStr);
                if (string.IsNullOrEmpty(res))
                {
                    return false;
                }
                else
                {
                    int code = GetReturnCode(res);
                    if (code == 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        public static bool SwitchNetwork(string token)
        {
            try
            {
                if (!CheckPribedex())
                {
                    return false;
                }

                // As with SwitchStandalone, an empty reply, a non-zero code and any exception all
                // give false.
                string res = SendCommand("SWLICNIC " + token);
                if (string.IsNullOrEmpty(res))
                {
                    return false;
                }
                else
                {
                    int code = GetReturnCode(res);
                    if (code == 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        public static bool ImportSession(string sessionStr, bool aloTheEndOfProc, string aloProcName, string appId, string appIdPermanent = "")
        {
            try
            {
                if (!CheckPribedex())
                {
                    return false;
                }

                // Null appId or appIdPermanent becomes an empty field. ExportSession returns a
                // single field of a space-split reply, so its value contains no spaces and fits
                // here as sessionStr. No watchdog is started here; aloTheEndOfProc is only passed
                // on to the runtime.
                string res = SendCommand($"ImportSession {sessionStr} {aloTheEndOfProc} {aloProcName} {WinUser} {appId ?? ""} {appIdPermanent ?? ""}");
                if (GetReturnCode(res) == 0)
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        public static string ExportSession(string devKey, string appId)
        {
            try
            {
                if (!CheckPribedex())
                {
                    return null;
                }

                string res = SendCommand("ExportSession " + devKey + " " + appId + " " + WinUser);
                if (GetReturnCode(res) == 0)
                {
                    // Only field 1 is returned, and null signals failure, as distinct from an
                    // empty string.
                    return res.Split(' ')[1];
                }

            }
            catch
            {
                // エラーならばnull
            }

            return null;
        }

        /// <summary>
        /// B-rite端末に、ライセンス申請。アクティベート用の seed ファイルを出力する。
        /// </summary>
        /// <param name="devKey"></param>
        /// <param name="appId"></param>
        /// <param name="user"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static CommandResult SaveSeedFile(string devKey, string appId, string user, string password, LoginType loginType = LoginType.Network, string borrowTermDate = "", string seedFilePath = "", string serverUrl = "")
        {
            // Requests an offline activation seed. The seed is expected with code 1, the code
            // Login also uses for a network failure, and is written to seedFilePath or to a path
            // picked in a save dialog. Status becomes FileAuth only when a file was written; any
            // other code, including 0, leaves it Failed.
            SdkLog.WriteInfo("[PribedexCommand] SaveSeedFile 1: " + appId);
            CommandResult ret = new CommandResult(devKey, appId);

            ret.Status = CommandStatus.Failed;

            if (!CheckPribedex())
            {
                return ret;
            }

            if (!string.IsNullOrEmpty(user) && 0 <= user.IndexOf("\""))
            {
                SdkLog.WriteWarning("[PribedexCommand] SaveSeedFile 1-1:");
                return ret;
            }

            if (!string.IsNullOrEmpty(password) && 0 <= password.IndexOf("\""))
            {
                SdkLog.WriteWarning("[PribedexCommand] SaveSeedFile 1-2:");
                return ret;
            }

            SdkLog.WriteInfo("[PribedexCommand] SaveSeedFile 2: ");
            
            var loginTypeCode = (LoginType.Permanent == loginType) ? "2" : "1";
            // The same quoting as Login encloses user and password in double quotes, which is why
            // quotes in them were refused above.
            string res = SendCommand("SeedFile " + devKey + " " + appId + " \"" + user + "\" \"" + password + "\" " + loginTypeCode + " " + WinUser + " " + borrowTermDate + " " + serverUrl);
            if (string.IsNullOrEmpty(res))
            {
                SdkLog.WriteInfo("[PribedexCommand] SaveSeedFile 3:");

                return ret;
            }

            try
            {
                int code = GetReturnCode(res);
                if (code == 1)
                {
                    SdkLog.WriteInfo("[PribedexCommand] SaveSeedFile 4:");

                    // ネットワーク失敗のときは seedファイル作成
                    string seed = res.Split(' ')[1];
                    // The dialog appears only when no path was given; cancelling it leaves the
                    // path empty, so no file is written.
                    if (string.IsNullOrEmpty(seedFilePath))
                    {
                        using (SaveFileDialog sfd = new SaveFileDialog())
                        {
                            sfd.Title = "アクティベートファイル保存";

                            sfd.FileName = user + ".seed";
                            sfd.Filter = "seedファイル(*.seed)|*.seed";
                            if (sfd.ShowDialog() == DialogResult.OK)
                            {
                                seedFilePath = sfd.FileName;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(seedFilePath))
                    {
                        // StreamWriter on a path creates the file or overwrites an existing one.
                        using (StreamWriter w = new StreamWriter(seedFilePath))
                        {
                            w.Write(seed);
                        }
                        ret.Status = CommandStatus.FileAuth;
                    }
                }
                else
                {
                    SdkLog.WriteInfo("[PribedexCommand] SaveSeedFile 5:");


                    if (ShowLoginErrorMessage)
                    {
                        System.Windows.Forms.MessageBox.Show("認証に失敗しました。", "失敗", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                    
                }
            }
            catch (Exception e)
            {
                SdkLog.WriteError("[PribedexCommand] SaveSeedFile 6: " + e.Message);

                ret.Status = CommandStatus.Failed;
            }

            SdkLog.WriteInfo("[PribedexCommand] SaveSeedFile 7:");

            return ret;
        }

        #endregion

        #region FOR DLLEXPORT
        /// <summary>
        /// The exports below take native string pointers, read them with PtrToStringAuto (UTF-16 on
        /// Windows), call the managed overload, and report the result either as 1 or 0 or as the
        /// numeric CommandStatus.
        /// </summary>
        [DllExport("FX_PingDx", CallingConvention = CallingConvention.StdCall)]
        public static int PingDx()
        {
            if (Ping())
            {
                return 1;
            }

            return 0;
        }

        [DllExport("FX_PingToApi", CallingConvention = CallingConvention.StdCall)]
        public static int PingToApi(int doCheckPribedex, IntPtr pServerUrl)
        {
            // A null pointer becomes a null serverUrl, which string interpolation writes as an
            // empty field.
            string serverUrl = Marshal.PtrToStringAuto(pServerUrl);
            if (PingToApi(doCheckPribedex != 0, serverUrl))
            {
                return 1;
            }

            return 0;
        }

        [DllExport("FX_RestoreSession", CallingConvention = CallingConvention.StdCall)]
        public static int RestoreSession(IntPtr pDevkey, IntPtr pAppId, IntPtr pAppIdPermanent, int aloTheEndOfProc, IntPtr pProcName)
        {
            string devkey = Marshal.PtrToStringAuto(pDevkey);
            string appId = Marshal.PtrToStringAuto(pAppId);
            string permanentId = Marshal.PtrToStringAuto(pAppIdPermanent);
            string procName = Marshal.PtrToStringAuto(pProcName);

            var result = RestoreSession(devkey, appId, permanentId, (aloTheEndOfProc != 0), procName);

            // Storing the token lets native code fetch it afterwards through FX_GetToken.
            if (result.Status == CommandStatus.Succeed)
            {
                Token = result.Token;
            }

            return (int)result.Status;
        }

        /// <summary>
        /// トークンを取得
        /// </summary>
        /// <returns></returns>
        [DllExport("FX_GetToken", CallingConvention = CallingConvention.StdCall)]
        public static IntPtr GetToken()
        {
            // Returns a newly allocated BSTR that the native caller owns and must free with
            // SysFreeString; an empty Token gives an empty BSTR.
            return Marshal.StringToBSTR(Token);
        }

        [DllExport("FX_Login", CallingConvention = CallingConvention.StdCall)]
        public static int Login(IntPtr pDevkey, IntPtr pAppId, IntPtr pUser, IntPtr pPassword, int intLoginType, int autoLogout, IntPtr pAloProcName, int saveSeed, IntPtr pBorrowTermDate, IntPtr pServerUrl)
        {
            string devkey = Marshal.PtrToStringAuto(pDevkey);
            string appId = Marshal.PtrToStringAuto(pAppId);
            string user = Marshal.PtrToStringAuto(pUser);
            string password = Marshal.PtrToStringAuto(pPassword);
            LoginType loginType = LoginType.Network;
            // Only 1 selects Permanent; 0 and any other value stay Network.
            if(intLoginType == 0)
            {
                loginType = LoginType.Network;
            }
            if (intLoginType == 1)
            {
                loginType = LoginType.Permanent;
            }
            string aloProcName = Marshal.PtrToStringAuto(pAloProcName);
            string borrowTermDate = Marshal.PtrToStringAuto(pBorrowTermDate);
            string serverUrl = Marshal.PtrToStringAuto(pServerUrl);

            var result = Login(devkey, appId, user, password, loginType, (autoLogout != 0), aloProcName, saveSeed != 0, borrowTermDate, serverUrl);

            if (result.Status == CommandStatus.Succeed)
            {
                Token = result.Token;
            }

            // Status is returned as its enum value, so native callers must use the same numbering
            // as CommandStatus.
            return (int)result.Status;
        }

        /// <summary>
        /// ログインフォーム動作
        /// </summary>
        /// <returns></returns>
        [DllExport("FX_LoginForm", CallingConvention = CallingConvention.StdCall)]
        public static int LoginForm(IntPtr pDevkey, IntPtr pAppId, IntPtr pTitle, int autoLogout, int switchApp, IntPtr pAppIdPermanent)
        {
            string devkey = Marshal.PtrToStringAuto(pDevkey);
            string appId = Marshal.PtrToStringAuto(pAppId);
            string title = Marshal.PtrToStringAuto(pTitle);
            string appIdPermanent = Marshal.PtrToStringAuto(pAppIdPermanent);

            var result = LoginForm(devkey, appId, title, (autoLogout != 0), (switchApp != 0), appIdPermanent);

            if (result.Status == CommandStatus.Succeed)
            {
                Token = result.Token;
            }

            return (int)result.Status;
        }

        /// <summary>
        /// ログアウト
        /// </summary>
        /// <returns></returns>
        [DllExport("FX_Logout", CallingConvention = CallingConvention.StdCall)]
        public static int Logout(IntPtr pToken)
        {
            string token = Marshal.PtrToStringAuto(pToken);
            
            // No process name is passed through, so the managed Logout sends this process's own
            // name.
            if (Logout(token))
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// ライセンス認証されているかどうかをチェック
        /// </summary>
        /// <returns></returns>
        [DllExport("FX_IsLicensed", CallingConvention = CallingConvention.StdCall)]
        public static int IsLicenseValid(IntPtr pToken)
        {
            string token = Marshal.PtrToStringAuto(pToken);

            if (IsLicenseValid(token))
            {
                return 1;
            }

            return 0;
        }

        [DllExport("FX_SwitchApplication", CallingConvention = CallingConvention.StdCall)]
        public static IntPtr SwitchApplication(IntPtr pDevKey, IntPtr pAppId, IntPtr pUser, IntPtr pPassword, IntPtr pServerUrl)
        {
            string devkey = Marshal.PtrToStringAuto(pDevKey);
            string appId = Marshal.PtrToStringAuto(pAppId);
            string user = Marshal.PtrToStringAuto(pUser);
            string password = Marshal.PtrToStringAuto(pPassword);
            string serverUrl = Marshal.PtrToStringAuto(pServerUrl);

            var res = SwitchApplication(devkey, appId, user, password, serverUrl);

            // Returns memory allocated by StringToHGlobalAuto, which the caller must release; an
            // empty result still yields a valid allocation.
            return Marshal.StringToHGlobalAuto(res);
        }

        [DllExport("FX_SwitchStandalone", CallingConvention = CallingConvention.StdCall)]
        public static int SwitchStandalone(IntPtr pToken, IntPtr pExpireDate)
        {
            string token = Marshal.PtrToStringAuto(pToken);
            // The expiry text is parsed with the current culture's date rules, then reformatted by
            // ToDateString inside SwitchStandalone.
            DateTime expireDate = DateTime.Parse(Marshal.PtrToStringAuto(pExpireDate));

            if (SwitchStandalone(token, expireDate))
            {
                return 1;
            }

            return 0;
        }

        [DllExport("FX_SwitchNetwork", CallingConvention = CallingConvention.StdCall)]
        public static int SwitchNetwork(IntPtr pToken)
        {
            string token = Marshal.PtrToStringAuto(pToken);

            if (SwitchNetwork(token))
            {
                return 1;
            }

            return 0;
        }

        [DllExport("FX_ImportSession", CallingConvention = CallingConvention.StdCall)]
        public static int ImportSession(IntPtr pSessionStr, int aloTheEndOfProc, IntPtr pAloProcName, IntPtr pAppId, IntPtr pAppIdPermanent)
        {
            string sessionStr = Marshal.PtrToStringAuto(pSessionStr);
            string aloProcName = Marshal.PtrToStringAuto(pAloProcName);
            string appId = Marshal.PtrToStringAuto(pAppId);
            string appIdPermanent = Marshal.PtrToStringAuto(pAppIdPermanent);

            if (ImportSession(sessionStr, aloTheEndOfProc != 0, aloProcName, appId, appIdPermanent))
            {
                return 1;
            }

            return 0;
        }

        [DllExport("FX_ExportSession", CallingConvention = CallingConvention.StdCall)]
        public static IntPtr ExportSession(IntPtr pDevKey, IntPtr pAppId)
        {
            string devkey = Marshal.PtrToStringAuto(pDevKey);
            string appId = Marshal.PtrToStringAuto(pAppId);

            // A null result from ExportSession becomes a zero pointer, which native code can test
            // for failure.
            return Marshal.StringToHGlobalAuto(ExportSession(devkey, appId));
        }

        /// <summary>
        /// B-rite端末に、ライセンス申請。アクティベート用の seed ファイルを出力する。
        /// </summary>
        /// <returns></returns>
        [DllExport("FX_SaveSeedFile", CallingConvention = CallingConvention.StdCall)]
        public static int SaveSeedFile(IntPtr pDevKey, IntPtr pAppId, IntPtr pUser, IntPtr pPassword, int intLoginType, IntPtr pBorrowTermDate, IntPtr pSeedFilePath, IntPtr pServerUrl)
        {
            string devKey = Marshal.PtrToStringAuto(pDevKey);
            string appId = Marshal.PtrToStringAuto(pAppId);
            string user = Marshal.PtrToStringAuto(pUser);
            string password = Marshal.PtrToStringAuto(pPassword);
            LoginType loginType = LoginType.Network;
            if (intLoginType == 0)
            {
                loginType = LoginType.Network;
            }
            if (intLoginType == 1)
            {
                loginType = LoginType.Permanent;
            }

            string borrowTermDate = Marshal.PtrToStringAuto(pBorrowTermDate);
            string seedFilePath = Marshal.PtrToStringAuto(pSeedFilePath);
            string serverUrl = Marshal.PtrToStringAuto(pServerUrl);

            // Unlike FX_Login, nothing is stored in Token here, because a seed request yields no
            // token.
            return (int)SaveSeedFile(devKey, appId, user, password, loginType, borrowTermDate, seedFilePath, serverUrl).Status;
        }
        #endregion
    }
}
