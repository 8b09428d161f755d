// Stand-in for Tamir.SharpSsh's Scp (the library is served by no registry): copies a file by SCP on
// port 22, handing on to SSH.NET, and raises the transfer events as it goes.
using System;
using System.IO;
using Renci.SshNet;

namespace Tamir.SharpSsh
{
    public delegate void FileTansferEvent(int transferredBytes, int totalBytes, string message);

    public class Scp
    {
        public event FileTansferEvent OnConnecting;
        public event FileTansferEvent OnStart;
        public event FileTansferEvent OnProgress;
        public event FileTansferEvent OnEnd;

        /// <summary>
        /// Copies localPath to remotePath on host. OnEnd is raised whenever the copy ends; a failure then throws.
        /// </summary>
        public void To(string localPath, string host, string remotePath, string user, string password)
        {
            FileInfo file = new FileInfo(localPath);
            int total = (int)file.Length;
            try
            {
                Raise(OnConnecting, 0, total, "Connecting...");
                using (ScpClient client = new ScpClient(host, 22, user, password))
                {
                    client.Connect();
                    Raise(OnStart, 0, total, "Starting transfer...");
                    client.Uploading += delegate(object sender, Renci.SshNet.Common.ScpUploadEventArgs e)
                    {
                        Raise(OnProgress, (int)e.Uploaded, (int)e.Size, "Transferring...");
                    };
                    client.Upload(file, remotePath);
                }
                Raise(OnEnd, total, total, "Transfer completed.");
            }
            catch (Exception e)
            {
                Raise(OnEnd, -1, total, e.Message);
                throw;
            }
        }

        private static void Raise(FileTansferEvent handler, int transferredBytes, int totalBytes, string message)
        {
            if (handler != null) handler(transferredBytes, totalBytes, message);
        }
    }
}
