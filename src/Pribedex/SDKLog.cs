/*
 * Appends text lines to one log file per day under the user's personal folder, each prefixed with
 * a level mark and the service tag. Write, WriteWarning, WriteError and WriteEventLog always
 * write, while WriteInfo writes only while a marker file exists under the common application data
 * folder. Each write first creates the log folder if needed and deletes old log files.
 */
using System;
using System.IO;
using System.Text;

namespace Pribedex {
	public static class SdkLog {

		private static string ServiceName {
			get {
				return "Pribedex SDK";
			}
		}
		
		private static string ApplicationData {
			get {
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PribedexRuntime2");
			}
		}

		private static string Agent {
			get {
				return Path.Combine(ApplicationData, "Agent");
			}
		}
		
		/// <summary>
		/// The path is built once, but InfoLog checks the file on every call, so creating or
		/// removing it switches info logging on or off without a restart.
		/// </summary>
		private static string WriteInfoLogFile = Path.Combine(Agent, "WriteInfoLog");
		public static Boolean InfoLog {
			get { return File.Exists(WriteInfoLogFile);}
		}

		private static String sdkDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "PribedexSDK");
		private static String logPath = Path.Combine(sdkDirectory, "Log");

		public static void Write(String msg, params object[] args) {
			WriteFile("[" + ServiceName + "]" + MakeEntryString(msg, args));
		}

		// info
		public static void WriteInfo(String msg, params object[] args) {
			if (InfoLog) {
				WriteFile("I[" + ServiceName + "]" + MakeEntryString(msg, args));
			}
		}

		// warning
		public static void WriteWarning(String msg, params object[] args) {
			WriteFile("W[" + ServiceName + "]" + MakeEntryString(msg, args));
		}

		// error
		public static void WriteError(String msg, params object[] args) {
			WriteFile("E[" + ServiceName + "]" + MakeEntryString(msg, args));
		}

		// ログメッセージの生成
		private static String MakeEntryString(String msg, params object[] args) {
			String entry = "";
			// With no arguments the message is taken as it is, so a literal brace in it is kept.
			if (args == null || args.Length == 0) {
				entry = msg;
			} else {
				// A format item in msg with no matching argument makes String.Format throw, and
				// since this runs before WriteFile, that exception reaches the caller.
				entry = String.Format(msg, args);
			}
			return entry;
		}

		// ログメッセージの書き込み
		public static void WriteEventLog(String msg) {
			WriteFile("[" + ServiceName + "]" + msg);
		}

		// ファイルへの指定文字列を書き込む。
		private static void WriteFile(String str) {
			// Every failure in writing, such as an unwritable folder, is swallowed so logging
			// never throws to the caller.
			try {
				// 今日の日付を取得
				DateTime dt = DateTime.Now;
				// 指定フォルダにログファイルを作成、なければ作る
				if (!Directory.Exists(logPath)) {
					Directory.CreateDirectory(logPath);
				}
				// ログファイルのパスを定義
				String filePath = Path.Combine(logPath, "pribedex-sdk" + dt.ToString("yyyyMMdd") + ".log");
				// 古いログを削除
				CheckOldLogfile();
				// ファイルを開く。なければ作る。
				StreamWriter sw = null;

				try {
					sw = new StreamWriter(filePath, true, Encoding.GetEncoding("Shift-JIS"));
					sw.WriteLine(str);
				}
				catch {
					// 特になにもしない
				}
				finally {
					if (sw != null) {
						sw.Close();
					}
				}
			}
			catch {
				return;
			}
		}

		// /Log フォルダにある31日以前のログを削除する。
		private static void CheckOldLogfile() {
			uint keepLogDays = 31;
			
			DirectoryInfo logDirInfo = new DirectoryInfo(logPath);
			// 31日前
			DateTime keepLogDate = DateTime.Today.AddDays(-keepLogDays);
			foreach (FileInfo f in logDirInfo.GetFiles()) {
				if (f.Name.Contains("pribedex-sdk")) {
					// Age is judged by last write time, not by the date in the name; with 31 days
					// kept, a file last written 32 days before today is deleted.
					if (f.LastWriteTime < keepLogDate) {
						// A file that cannot be deleted throws into WriteFile's outer catch, so
						// the current line is then not written.
						f.Delete();
					}
				}
			}
		}

	}
}
