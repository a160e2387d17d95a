/*
 * Talks to the local launcher hub over TCP. A background thread connects, sends HELLO with the
 * name and description, and then reads lines until the stream ends, splitting each line into
 * fields and raising the event that matches its first field. Sent and received lines use the same
 * framing: each field is URI-escaped, then fields are joined by '|'. The connection and the writer
 * are set only once Connect succeeds, so a send made before that is silently dropped. Events run
 * on the reading thread, not the caller's.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace SeldeTro.LauncherSystem
{
    /// <summary>
    /// Error codes the hub sends with an error.
    /// </summary>
    public enum ProtocolError
    {
        Unknown,
        /// <summary>
        /// Matched by exact name against the ERROR message's second field.
        /// </summary>
        AppNotFound
    }

    /// <summary>
    /// TCP client of the local launcher hub. One message a line: its kind, then its fields, separated by '|' and escaped.
    /// An application says HELLO and gets AUTHORIZATION; the hub itself (client "HUB") asks to launch and stop applications.
    /// The events are raised on the client's reading thread.
    /// </summary>
    public class Client
    {
        public enum ClientType
        {
            Application,
            Server
        }

        public class OnMessageInfEventArgs : EventArgs
        {
            public enum ShowMode
            {
                Both,
                Log,
                Screen
            }

            public string message;
            public ShowMode showMode;
        }

        public class AuthorizationEventArgs : EventArgs
        {
            public bool canPlay;
            public string appId;
            public string username;
            public string role;
            public string apikey;
            public string platformUrl;
            public string msg;
        }

        public class ErrorEventArgs : EventArgs
        {
            public ProtocolError code;
            public string err;
        }

        /// <summary>
        /// Stays null until a connection succeeds; a failed attempt never replaces it.
        /// </summary>
        public TcpClient mTcpClient;

        private readonly string mName;
        private readonly string mDescription;
        private readonly string mHost;
        private readonly int mPort;
        /// <summary>
        /// Called by Close only, not when the hub ends the connection.
        /// </summary>
        private readonly Action<Client> mOnClosedOrStopped;
        private StreamWriter mWriter;

        public event EventHandler onDescriptionChange;
        public event EventHandler onAskAuthorizationToPlay;
        public event EventHandler<AuthorizationEventArgs> onServerSayToAppIfAuthorizedToPlay;
        public event EventHandler<OnMessageInfEventArgs> onMessageInfo;
        public event EventHandler onConnected;
        public event EventHandler onConnectionFail;
        public event EventHandler onClosed;
        public event EventHandler onServerSayToHubThatAppJustStopped;
        public event EventHandler<ErrorEventArgs> onErrorFromHub;

        public Client(string pName, string pDescription, string pHost, int pPort, Action<Client> pOnClosedOrStopped)
        {
            mName = pName;
            mDescription = pDescription;
            mHost = pHost;
            mPort = pPort;
            mOnClosedOrStopped = pOnClosedOrStopped;
        }

        public void Start()
        {
            // Run blocks on connecting and reading, so it gets its own thread; as a background
            // thread it does not keep the process alive.
            new Thread(Run) { IsBackground = true }.Start();
        }

        public void RetryToConnect()
        {
            if (!IsConnected())
            {
                // Waits one second and tries again; each call made while disconnected starts its
                // own attempt.
                new Thread(() => { Thread.Sleep(1000); Run(); }) { IsBackground = true }.Start();
            }
        }

        public bool IsConnected()
        {
            return mTcpClient != null && mTcpClient.Connected;
        }

        public void Close()
        {
            // Closing the socket makes the read in Run stop, after which Run raises onClosed; the
            // owner's callback follows.
            mTcpClient?.Close();
            mOnClosedOrStopped?.Invoke(this);
        }

        public void SendHubAskLaunchApp(string pFilename, string pApplicationId)
        {
            Send("LAUNCH_APP", pFilename, pApplicationId);
        }

        public void SendHubAskStopApp()
        {
            Send("STOP_APP");
        }

        private void Send(params string[] pMessage)
        {
            // Escaping keeps a '|' inside a field from splitting it: Send("LAUNCH_APP", "a|b",
            // "x") writes 'LAUNCH_APP|a%7Cb|x'.
            mWriter?.WriteLine(string.Join("|", Array.ConvertAll(pMessage, Uri.EscapeDataString)));
        }

        private void Run()
        {
            TcpClient lTcpClient = new TcpClient();
            try
            {
                lTcpClient.Connect(mHost, mPort);
            }
            catch (SocketException)
            {
                // On failure, neither mTcpClient nor mWriter is touched, and onClosed is not
                // raised.
                lTcpClient.Close();
                onConnectionFail?.Invoke(this, EventArgs.Empty);
                return;
            }
            mTcpClient = lTcpClient;
            // AutoFlush sends each line at once, with no buffering until close.
            mWriter = new StreamWriter(lTcpClient.GetStream()) { AutoFlush = true };
            onConnected?.Invoke(this, EventArgs.Empty);
            Send("HELLO", mName, mDescription);
            try
            {
                StreamReader lReader = new StreamReader(lTcpClient.GetStream());
                string lLine;
                while ((lLine = lReader.ReadLine()) != null)
                {
                    // Fields are split on '|' first, then unescaped, the reverse of Send.
                    Receive(Array.ConvertAll(lLine.Split('|'), Uri.UnescapeDataString));
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            // Raised when the hub ends the stream and also after a caught I/O or disposal error.
            onClosed?.Invoke(this, EventArgs.Empty);
        }

        private void Receive(string[] pMessage)
        {
            // Message kinds not listed here are ignored.
            switch (pMessage[0])
            {
                case "DESCRIPTION":
                    onDescriptionChange?.Invoke(this, EventArgs.Empty);
                    break;
                case "ASK_AUTHORIZATION":
                    onAskAuthorizationToPlay?.Invoke(this, EventArgs.Empty);
                    break;
                case "AUTHORIZATION":
                    // Fields are read by position, from the second to the eighth. canPlay is true
                    // only for the exact text 'True'.
                    onServerSayToAppIfAuthorizedToPlay?.Invoke(this, new AuthorizationEventArgs
                    {
                        canPlay = pMessage[1] == "True", appId = pMessage[2], username = pMessage[3], role = pMessage[4],
                        apikey = pMessage[5], platformUrl = pMessage[6], msg = pMessage[7]
                    });
                    break;
                case "INFO":
                    // The display mode is parsed by its member name, case-sensitive, from the
                    // second field.
                    onMessageInfo?.Invoke(this, new OnMessageInfEventArgs
                    {
                        showMode = (OnMessageInfEventArgs.ShowMode)Enum.Parse(typeof(OnMessageInfEventArgs.ShowMode), pMessage[1]), message = pMessage[2]
                    });
                    break;
                case "APP_STOPPED":
                    onServerSayToHubThatAppJustStopped?.Invoke(this, EventArgs.Empty);
                    break;
                case "ERROR":
                    onErrorFromHub?.Invoke(this, new ErrorEventArgs
                    {
                        code = (ProtocolError)Enum.Parse(typeof(ProtocolError), pMessage[1]), err = pMessage[2]
                    });
                    break;
            }
        }
    }
}
