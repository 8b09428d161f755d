using System;

namespace PanoramaCam
{
    /// <summary>
    /// 首振りコマンド（コマンドファイルの一行）
    /// </summary>
    public class QcamCommand
    {
        /// <summary>
        /// U,D,L,R:移動 H:ホーム C:撮影 S:待ち
        /// </summary>
        private const String VALID_COMMANDS = "UDLRHCS";

        public string command;

        /// <summary>
        /// 移動のステップ数，待ちの分数
        /// </summary>
        public int value;

        public QcamCommand(string command)
        {
            this.command = command;
        }

        public QcamCommand(string command, int value)
        {
            this.command = command;
            this.value = value;
        }

        public static bool CheckValidCommand(string command)
        {
            return command.Length == 1 && VALID_COMMANDS.Contains(command);
        }
    }
}
