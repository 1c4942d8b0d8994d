using Newtonsoft.Json;
using System.Reflection;

namespace bridavex.Command.Model
{
    /// <summary>
    /// コマンドリクエストベースクラス
    /// </summary>
    internal class CommandRequestBase
    {
        /// <summary>
        /// コマンド名
        /// </summary>
        [JsonProperty("command")]
        internal virtual CommandType Command { get; set; } = CommandType.ScanRuntime;

        /// <summary>
        /// 実行中アセンブリのパス
        /// </summary>
        [JsonProperty("clientPath")]
        public virtual string ClientPath { get; set; } = Assembly.GetExecutingAssembly().Location;
    }
}
