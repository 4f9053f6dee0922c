// Stand-in for the Chilkat library's SFtp class (stubs/, see README). The SFTP work is handed on
// to SSH.NET; a failure returns false (or a null handle) with the reason in LastErrorText.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Renci.SshNet;

namespace Chilkat
{
    public class SFtp
    {
        string host;
        int port;
        SftpClient client;
        int lastHandle;
        Dictionary<string, Stream> handles = new Dictionary<string, Stream>();

        public int ConnectTimeoutMs { get; set; }
        public int IdleTimeoutMs { get; set; }
        public bool LastMethodSuccess { get; private set; }
        public string LastErrorText { get; private set; }

        public bool Connect(string hostname, int port)
        {
            // SSH.NET connects and logs in in one step, so here the server is only reached; the
            // SSH session starts with the authentication.
            return Run(() =>
            {
                using (TcpClient tcp = new TcpClient())
                {
                    if (!tcp.ConnectAsync(hostname, port).Wait(ConnectTimeoutMs))
                        throw new TimeoutException("Connect to " + hostname + ":" + port + " timed out");
                }
                this.host = hostname;
                this.port = port;
            });
        }

        public bool AuthenticatePw(string login, string password)
        {
            return Run(() => Login(new PasswordAuthenticationMethod(login, password)));
        }

        public bool AuthenticatePk(string username, SshKey privateKey)
        {
            return Run(() => Login(new PrivateKeyAuthenticationMethod(username,
                new PrivateKeyFile(new MemoryStream(Encoding.ASCII.GetBytes(privateKey.KeyText))))));
        }

        public bool InitializeSftp()
        {
            // SftpClient.Connect in Login has already started the SFTP subsystem.
            return Run(() =>
            {
                if (client == null || !client.IsConnected)
                    throw new InvalidOperationException("Not authenticated");
            });
        }

        public string OpenFile(string remotePath, string access, string createDisposition)
        {
            string handle = null;
            Run(() =>
            {
                // Only "openOrCreate" gives FileMode.OpenOrCreate; every other disposition, such
                // as "openExisting", becomes FileMode.Create, which creates or truncates the file,
                // unlike Chilkat, which treats each disposition by its own rule.
                Stream stream = client.Open(remotePath,
                    createDisposition == "openOrCreate" ? FileMode.OpenOrCreate : FileMode.Create,
                    access == "readOnly" ? FileAccess.Read : access == "writeOnly" ? FileAccess.Write : FileAccess.ReadWrite);
                handle = (++lastHandle).ToString();
                handles[handle] = stream;
            });
            return handle;
        }

        public bool UploadFile(string handle, string fromLocalFilePath)
        {
            return Run(() =>
            {
                using (FileStream local = File.OpenRead(fromLocalFilePath))
                    local.CopyTo(handles[handle]);
            });
        }

        public bool CloseHandle(string handle)
        {
            return Run(() =>
            {
                handles[handle].Dispose();
                handles.Remove(handle);
            });
        }

        void Login(AuthenticationMethod method)
        {
            ConnectionInfo info = new ConnectionInfo(host, port, method.Username, method);
            info.Timeout = TimeSpan.FromMilliseconds(ConnectTimeoutMs);
            client = new SftpClient(info);
            client.OperationTimeout = TimeSpan.FromMilliseconds(IdleTimeoutMs);
            client.Connect();
        }

        bool Run(Action work)
        {
            try
            {
                work();
                LastErrorText = "";
                LastMethodSuccess = true;
            }
            catch (Exception e)
            {
                LastErrorText = e.GetType().Name + ": " + e.Message;
                LastMethodSuccess = false;
            }
            return LastMethodSuccess;
        }
    }
}
