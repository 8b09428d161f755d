// Stand-in for Tamir.SharpSsh's SshStream (the library is served by no registry): an interactive shell
// on port 22, handing on to SSH.NET.
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Renci.SshNet;

namespace Tamir.SharpSsh
{
    public class SshStream
    {
        private static readonly Encoding Bytes = Encoding.GetEncoding("ISO-8859-1");
        private static readonly Regex TerminalEmulationCharacters = new Regex(@"\x1b(\[[0-9;?]*[A-Za-z]|\][^\x07]*\x07|[()][0-9A-Za-z]|[=>])");
        private static readonly TimeSpan ReadTimeout = TimeSpan.FromMilliseconds(500);
        private static readonly TimeSpan ResponseTimeout = TimeSpan.FromSeconds(5);

        private SshClient client;
        private ShellStream shell;
        private byte[] pending = new byte[0];
        private int pendingPos = 0;

        /// <summary>
        /// The shell's prompt: ReadResponse reads up to it.
        /// </summary>
        public string Prompt { get; set; }

        /// <summary>
        /// When set, escape sequences of the terminal are left out of what is read.
        /// </summary>
        public bool RemoveTerminalEmulationCharacters { get; set; }

        public SshStream(string host, string username, string password)
        {
            Prompt = "$";
            client = new SshClient(host, 22, username, password);
            client.Connect();
            shell = client.CreateShellStream("dumb", 80, 24, 800, 600, 4096);
        }

        public bool CanRead
        {
            get { return client.IsConnected && shell.CanRead; }
        }

        public bool CanWrite
        {
            get { return client.IsConnected && shell.CanWrite; }
        }

        public void Write(string data)
        {
            shell.Write(data);
            shell.Flush();
        }

        /// <summary>
        /// The next byte that the shell printed, or -1 when it prints nothing for a while.
        /// </summary>
        public int ReadByte()
        {
            if (pendingPos == pending.Length && !Fill(ReadTimeout)) return -1;
            return pending[pendingPos++];
        }

        /// <summary>
        /// What the shell printed, up to the prompt (or until it prints nothing for a while).
        /// </summary>
        public string ReadResponse()
        {
            StringBuilder response = new StringBuilder();
            while (true)
            {
                response.Append(Bytes.GetString(pending, pendingPos, pending.Length - pendingPos));
                pendingPos = pending.Length;
                if (response.ToString().TrimEnd().EndsWith(Prompt) || !Fill(ResponseTimeout)) break;
            }
            return response.ToString();
        }

        public void Close()
        {
            shell.Dispose();
            client.Disconnect();
            client.Dispose();
        }

        private bool Fill(TimeSpan wait)
        {
            DateTime end = DateTime.Now + wait;
            while (!shell.DataAvailable)
            {
                if (DateTime.Now >= end || !client.IsConnected) return false;
                Thread.Sleep(10);
            }
            byte[] buffer = new byte[4096];
            int length = shell.Read(buffer, 0, buffer.Length);
            string text = Bytes.GetString(buffer, 0, length);
            if (RemoveTerminalEmulationCharacters) text = TerminalEmulationCharacters.Replace(text, "");
            pending = Bytes.GetBytes(text);
            pendingPos = 0;
            return true;
        }
    }
}
