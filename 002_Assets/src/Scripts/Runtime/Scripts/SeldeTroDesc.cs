/*
 * Scene-wide singleton that chooses the remote platform host for Webservice and keeps a TCP link
 * to a hub on the local machine. It acts either as the hub side (Server) or as an application
 * waiting for the hub's permission to run. Start picks the host, then connects and shows or hides
 * the waiting canvas according to the client type. The TCP client's handlers update static
 * connection state and push QueuedEvent objects into a ConcurrentQueue. Update drains that queue
 * and raises the static Unity events, so listeners run from Update instead of inside the client's
 * handlers. Most state is static, reached through mInstance, which Start sets.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Torbebex.Falcon.RUNTIME;
using SeldeTro.nWebservice;

using nsClientTcp = SeldeTro.LauncherSystem.Client;
using nsProtocoleErrorCode = SeldeTro.LauncherSystem.ProtocolError;

namespace SeldeTro
{
    public class SeldeTroDesc : MonoBehaviour
    {
        /// <summary>
        /// Server joins the link under the name "HUB" with the canvas hidden. Application joins
        /// under appID and waits for the hub's authorization reply.
        /// </summary>
        public nsClientTcp.ClientType clientType = nsClientTcp.ClientType.Application;
        [HideInInspector]
        [Tooltip("SeldeTro official application ID")]
        public string appID = "";
        /// <summary>
        /// On an Application client, true hides the canvas and skips the hub connection entirely.
        /// Start forces it to false for Server.
        /// </summary>
        [HideInInspector]
        [Tooltip("Application is launched out of Ev server system (avoid licence system if exist). Use it to be launched manually (use licence system if exist) ")]
        public bool launchedAppOutOfHubServer = false;
        [Tooltip("Port to communucate with Local Hub Server [8080 by default]")]
        public int port = 8080;   
        /// <summary>
        /// Set once in Start from sourceHost, then overwritten every frame by Update from
        /// Webservice.hostAPI, so it shows the host Webservice really uses.
        /// </summary>
        [Tooltip("Host de la plateforme distante SeldeTro")]
        [ShowOnly]
        public string PlatormHost = "";
        [HideInInspector]
        public string ManuelPlatormHost = "";
        /// <summary>
        /// Chooses the branch in Start: ConfigFile reads the config file, Manual copies
        /// ManuelPlatormHost, and the other values use fixed hosts.
        /// </summary>
        [HideInInspector]
        [Tooltip("Origine of Platform Host")]
        public SourceHost sourceHost = SourceHost.ConfigFile;
        public enum SourceHost
        {
            ConfigFile,
            Manual,            
            AutoBrirefen,
            AutoBrirefenDemo,
            AutoMimevexPreprod,
            AutoTalderen
        }        
        /// <summary>
        /// These hub_* fields are written only by the onApplicationIsAuthorized listener added in
        /// Start; nothing in this class reads them.
        /// </summary>
        [HideInInspector]
        [ShowOnly]
        [TextArea]
        [Tooltip("Application ID du user logué")]
        public string hub_appId = "";
        [HideInInspector]
        [ShowOnly]
        [TextArea]
        [Tooltip("Username Key du user logué")]
        public string hub_username = "";
        [HideInInspector]
        [ShowOnly]
        [TextArea]
        [Tooltip("User Id du user logué")]
        public string hub_userId = "";
        [HideInInspector]
        [ShowOnly]
        [TextArea]
        [Tooltip("Role du user logué")]
        public string hub_role = "";
        [HideInInspector]
        [ShowOnly]
        [TextArea]
        [Tooltip("API Key du user logué")]
        public string hub_APIKey = "";
        [HideInInspector]
        [ShowOnly]
        [TextArea]
        [Tooltip("PlatformUrl du user logué")]
        public string hub_platformUrl = "";


        /// <summary>
        /// The child named "Canvas", or null when there is none. It shows the connection and
        /// authorization status text.
        /// </summary>
        private static Canvas canvas;

        public static UnityEvent onServerSayToHubThatAppJustStopped = new UnityEvent();
        public class ServerErrorEvent : UnityEvent<nsProtocoleErrorCode, string> { }
        public static ServerErrorEvent onServerSentError = new ServerErrorEvent();
        public static UnityEvent onLoseServerConnection = new UnityEvent();

        public class OnApplicationIsAuthorizedEvent : UnityEvent<string, (string username, string role, string apikey), string> { }
        public static OnApplicationIsAuthorizedEvent onApplicationIsAuthorized = new OnApplicationIsAuthorizedEvent();
       


        /// <summary>
        /// Set by connection callbacks and cleared by Update, which changes the status text only
        /// when the TCP client reports Connected.
        /// </summary>
        private static bool canvasMustBeRefresh = false;

        /// <summary>
        /// Reset to 0 and then set to 1 on the first ConnectToHubServer call. It gains one per
        /// failed attempt and per later call. Example: a first call followed by two failures gives
        /// 3.
        /// </summary>
        private static int tentativesConnectionCount = 0;
        public enum ConnectionState
        {
            NotConnected,
            ConnectionFail,
            Conecting,
            Connected
        };
        private static ConnectionState connectionState = ConnectionState.NotConnected;

        /// <summary>
        /// Null means no link. Disconnect and the close callback given to the constructor reset it,
        /// and TryConnectToHubServer refuses to build a second one.
        /// </summary>
        private static nsClientTcp client;
        public static SeldeTroDesc mInstance;


        /// <summary>
        /// Needs mInstance, so it must not be called before Start has run.
        /// </summary>
        public static bool LaunchedAppOutOfHubServer()
        {
            return mInstance.launchedAppOutOfHubServer;
        }

        private void Start()
        {            
            canvas = transform.Find("Canvas")?.GetComponent<Canvas>();

            // A second instance only logs; it still replaces mInstance, so the last one to start
            // wins.
            if (mInstance != null)
                Debug.LogError("Only one SeldeTroDesc component !!");            
            mInstance = this;                            

            //Get plaftorm URL
            if (appID == "")
                Debug.LogError("SeldeTroDesc: appID must be defined !!!! Ask Torbebex please.");
            if (sourceHost == SourceHost.ConfigFile)
                PlatormHost = GetPlatformHostFromConfigFile();
            else if (sourceHost == SourceHost.Manual)
                PlatormHost = ManuelPlatormHost;
            else if(sourceHost == SourceHost.AutoBrirefen)
                PlatormHost = "https://api.platform-a.example/";
            else if (sourceHost == SourceHost.AutoBrirefenDemo)
                PlatormHost = "https://api.platform-b.example/";
            else if (sourceHost == SourceHost.AutoMimevexPreprod)
                PlatormHost = "https://api.platform-c.example/";
            else if (sourceHost == SourceHost.AutoTalderen)
                PlatormHost = "https://api.platform-d.example/";
            // Both Webservice hosts receive the same value. A config-file read that fails gives
            // null here.
            Webservice.hostAPI = PlatormHost;
            Webservice.host = PlatormHost;

            //If sever: hide the canvas and connect tcp client to serevr
            if (GetClientType() == nsClientTcp.ClientType.Server)
            {
                // The hub never shows the authorization canvas and always connects.
                launchedAppOutOfHubServer = false;
                if (canvas != null)
                    canvas.gameObject.SetActive(false);
                ConnectToHubServer();
            }
            //If client: show the canvas and connect tcp client to server
            else if(canvas != null)
            {
                if (launchedAppOutOfHubServer)
                    canvas.gameObject.SetActive(false);
                else
                {
                    // Shows "waiting" UI, connects, and disables every DistributionLicenceManager
                    // so this canvas is the only licence flow. Without a Canvas child, an
                    // Application client does not connect here.
                    canvas.gameObject.SetActive(true);                  
                    ConnectToHubServer();

                    //Close all other distribution licenses distribution for ssytem/login/api/, we use only EV's canvas
                    foreach (nsDistributionLicenceManager.DistributionLicenceManager dist in FindObjectsOfType<nsDistributionLicenceManager.DistributionLicenceManager>())
                        dist.gameObject.SetActive(false);
                }
            }

            // Added after the connection starts but still receives the reply, because
            // authorization is raised only from Update, which first runs after Start. Each started
            // instance adds another listener to this static event.
            onApplicationIsAuthorized.AddListener((appId, userInfos, platformUrl) =>
            {

                hub_appId = appId;
                hub_username = userInfos.username;
                hub_role = userInfos.role;
                hub_APIKey = userInfos.apikey;
                hub_platformUrl = platformUrl;

                canvas.transform.Find("Image/Text").GetComponent<Text>().text = "Ok Authorized";
                canvas.gameObject.SetActive(false);
            });
        }


        private void Update()
        {         
            // Keeps the Inspector value in step with any later change to Webservice.hostAPI.
            PlatormHost = Webservice.hostAPI; ;

            if (canvasMustBeRefresh)
            {
                if (canvas != null && client?.mTcpClient != null && client.mTcpClient.Connected)
                    canvas.transform.Find("Image/Text").GetComponent<Text>().text = "Waiting authorization...";
                canvasMustBeRefresh = false;
            }

            // Every event queued since the last frame is handled now, in arrival order.
            while (queue.TryDequeue(out QueuedEvent qe))
            {
                Debug.Log("Process Queue message: " + qe.ev.ToString());
                switch (qe.ev)
                {
                    case ProtocoleEvent.OnServerSayToHubThatAppJustStopped:
                        onServerSayToHubThatAppJustStopped?.Invoke();
                        break;

                    case ProtocoleEvent.OnApplicationIsNotAuthorized:
                        // These casts rely on TryConnectToHubServer always pairing each
                        // ProtocoleEvent with its matching QueuedEvent subclass. A new event kind
                        // must keep that pairing, or the cast throws.
                        QueuedEvent_IfNotAuthorized evIsNotAuthorized = (QueuedEvent_IfNotAuthorized)qe;
                        Debug.Log("Not authirozed because: " + evIsNotAuthorized.err);
                        // Appends the refusal to the status text, then closes the application
                        // after a short delay.
                        canvas.transform.Find("Image/Text").GetComponent<Text>().text += "\n<color=red>Not authorized by server</color>";

                        //Close app
                        StartCoroutine(QuitAfterSomeSeconds());
                        break;
                    case ProtocoleEvent.OnApplicationIsAuthorized:                        
                        AskAuthorizationToPlayEventParams evAskAuthorization = (AskAuthorizationToPlayEventParams)qe;
                        // Unpacks the queued reply into the event's appId, user tuple and platform
                        // URL.
                        onApplicationIsAuthorized.Invoke(evAskAuthorization.appId, (evAskAuthorization.username, evAskAuthorization.role, evAskAuthorization.apikey), evAskAuthorization.platformUrl);
                        break;
                    case ProtocoleEvent.OnServerSentError:
                        QueuedEvent_Error evError = (QueuedEvent_Error)qe;
                        onServerSentError?.Invoke(evError.code, evError.err);
                        break;
                    case ProtocoleEvent.OnLoseServerConnection:
                        onLoseServerConnection?.Invoke();
                        break;
                }
            }
        }

        private IEnumerator QuitAfterSomeSeconds()
        {
            // The 1.5 second wait leaves the refusal visible before quitting. Application.Quit has
            // no effect in the Editor.
            yield return new WaitForSeconds(1.5f);
            Application.Quit();
        }

        private void OnApplicationQuit()
        {
            // Closes the hub link when the application exits.
            DisconnectFromHubServer();
        }


        public static string GetAppId()
        {          
            // Null when no instance has started. It names the TCP client and is sent by
            // ReportingManager.Login.
            return mInstance != null ? mInstance.appID : null ;
        }

        public static ConnectionState GetConnectionStateToHubServer()
        {
            return connectionState;
        }
        public static int GetTentativesConnectionCount()
        {
            return tentativesConnectionCount;
        }
        public static bool IsHubServerConnected()
        {
            // False both when no client exists and when its TcpClient is not yet created.
            return client?.mTcpClient == null ? false : client.mTcpClient.Connected;
        }
        public static nsClientTcp GetClient()
        {
            return client;
        }
        public static void ConnectToHubServer()
        {
            
            // With no client, a new one is built. The failure callback retries on that same client
            // and counts one attempt each time it fails again.
            if (client == null)
            {
                //Start by auto try to connect to server
                tentativesConnectionCount = 0;
                tentativesConnectionCount++;
                TryConnectToHubServer(() =>
                {
                    // Only flags a status refresh. The onConnected handler already set Connected
                    // before this runs.
                    canvasMustBeRefresh = true;
                }, () =>
                {
                    canvasMustBeRefresh = true;
                    tentativesConnectionCount++;
                    connectionState = ConnectionState.Conecting;
                    client?.RetryToConnect();
                });
            }
            //Retry to connect
            else
            {
                // With an existing client, a call either confirms Connected or asks it to retry,
                // counting one attempt either way.
                tentativesConnectionCount++;
                if (client.IsConnected())
                {
                    canvasMustBeRefresh = true;
                    connectionState = ConnectionState.Connected;
                }
                else
                {
                    client?.RetryToConnect();
                }
            }
        }

        public static void DisconnectFromHubServer()
        {
            // Nulling client lets the next ConnectToHubServer build a fresh one with new handlers.
            client?.Close();
            connectionState = ConnectionState.NotConnected;
            client = null;
        }
        public static void TryConnectToHubServer(System.Action onConnected, System.Action onConnectedFail)
        {

            if (client != null)
                return;
            
            
            connectionState = ConnectionState.Conecting;
            // The hub identifies itself as "HUB"; applications use their appID for both name
            // arguments.
            string name = GetClientType() == nsClientTcp.ClientType.Server ? "HUB" : GetAppId();
            client = new nsClientTcp(name, name, "127.0.0.1", mInstance.port,
                (c) =>
                {
                    // Close callback from the client: drops the reference and resets the state so
                    // a later connect starts over.
                    client = null;
                    connectionState = ConnectionState.NotConnected;
                });
            client.onDescriptionChange += (sen2, c) =>            {                
            };
            client.onAskAuthorizationToPlay += (sen2, c) =>
            {
            };
            client.onServerSayToAppIfAuthorizedToPlay += (sen2, ev) =>
            {
                // Only Application clients act on the authorization reply; the hub ignores it.
                // Refusal and approval both go through the queue.
                if (GetClientType() == nsClientTcp.ClientType.Application)
                {
                    if (ev.canPlay)
                    {
                        queue.Enqueue(new AskAuthorizationToPlayEventParams(ProtocoleEvent.OnApplicationIsAuthorized, ev.appId, ev.username, ev.role, ev.apikey, ev.platformUrl));                        
                    }
                    else
                    {
                        Debug.LogWarning("APPLICATION QUIT: No Right dit le serveur...");
                        queue.Enqueue(new QueuedEvent_IfNotAuthorized(ProtocoleEvent.OnApplicationIsNotAuthorized, ev.msg));
                    }
                }
            };
            client.onMessageInfo += (sen2, args) =>
            {
                // Client messages reach the Unity log only when their show mode is Both or Log.
                if (args.showMode == nsClientTcp.OnMessageInfEventArgs.ShowMode.Both || args.showMode == nsClientTcp.OnMessageInfEventArgs.ShowMode.Log)
                {
                    Debug.Log("<color=orange>[Client] </color>" + args.message);
                }
            };
            client.onConnected += (sen2, c) =>
            {
                // The state is updated before the caller's callback, so that callback already sees
                // Connected.
                connectionState = ConnectionState.Connected;

                onConnected?.Invoke();
            };

            client.onConnectionFail += (sen2, c) =>
            {
                connectionState = ConnectionState.ConnectionFail;

                onConnectedFail?.Invoke();
            };

            client.onClosed += (sen2, c) =>
            {
                // Marks ConnectionFail rather than NotConnected and queues a loss event, so
                // onLoseServerConnection fires from Update.
                connectionState = ConnectionState.ConnectionFail;
                queue.Enqueue(new QueuedEvent(ProtocoleEvent.OnLoseServerConnection));
            };
            client.onServerSayToHubThatAppJustStopped += (sen2, ev) =>
            {
                // A non-hub receiver only logs; the event is still queued and raised.
                if(mInstance.clientType != nsClientTcp.ClientType.Server)
                {
                    Debug.LogError("Je recoit onServerSayToHubThatAppJustStopped alors que je ne suis pas le hub !!");
                }
                queue.Enqueue(new QueuedEvent(ProtocoleEvent.OnServerSayToHubThatAppJustStopped));
            };
            client.onErrorFromHub += (sen2, ev) =>
            {
                if (mInstance.clientType != nsClientTcp.ClientType.Server)
                {
                    Debug.LogError("Je recoit onErrorFromHub alors que je ne suis pas le hub !!");
                }
                queue.Enqueue(new QueuedEvent_Error ( ProtocoleEvent.OnServerSentError, ev.code, ev.err ));
            };


            //We first try to connect if we are connected to server
            client.Start();
        }

        /// <summary>
        /// Hands events from the TCP client's handlers to Update. ConcurrentQueue allows enqueue
        /// and dequeue without extra locking.
        /// </summary>
        private static ConcurrentQueue<QueuedEvent> queue = new ConcurrentQueue<QueuedEvent>();
        public enum ProtocoleEvent
        {
            OnServerSayToHubThatAppJustStopped,
            OnServerSentError,
            OnLoseServerConnection,
            OnApplicationIsNotAuthorized,
            OnApplicationIsAuthorized
        }
        /// <summary>
        /// The base class carries only the event kind. The subclasses below add each kind's
        /// payload.
        /// </summary>
        private class QueuedEvent
        {
            public  ProtocoleEvent ev;
            public QueuedEvent(ProtocoleEvent _ev)
            {
                ev = _ev;
            }
        }
        private class QueuedEvent_Error : QueuedEvent
        {
            public nsProtocoleErrorCode code;
            public string err;
            public QueuedEvent_Error(ProtocoleEvent _ev, nsProtocoleErrorCode _code, string _err) : base(_ev)
            {
                code = _code;
                err = _err;
            }
        }
        private class QueuedEvent_IfNotAuthorized : QueuedEvent
        {            
            public string err;
            public QueuedEvent_IfNotAuthorized(ProtocoleEvent _ev, string _err) : base(_ev)
            {
                err = _err;
            }
        }
        private class AskAuthorizationToPlayEventParams : QueuedEvent
        {
            public string appId;
            public string username;
            public string role;
            public string apikey;
            public string platformUrl;
            public AskAuthorizationToPlayEventParams(ProtocoleEvent _ev, string _appId, string _username, string _role, string _apikey, string _platformUrl): base(_ev)
            {
                appId = _appId;
                username = _username;
                role = _role;
                apikey = _apikey;
                platformUrl = _platformUrl;
            }
        }

        public static void AskLaunchApp(string filename, string applicationId)
        {
            // Does nothing when no hub link exists; the same holds for AskStopApp.
            client?.SendHubAskLaunchApp(filename,  applicationId);
        }

        public static void AskStopApp()
        {
            client?.SendHubAskStopApp();
        }


        public static nsClientTcp.ClientType GetClientType()
        {
            return mInstance.clientType;
        }
        public static string GetConfigPathname()
        {
            // One folder above Application.dataPath: the project folder in the Editor, or the
            // executable's folder in a Windows build.
            return Application.dataPath + "/../SeldeTroConfig.cfg";
        }
        public static bool ConfigFileExist()
        {
            return System.IO.File.Exists(GetConfigPathname());
        }
        public static void OpenConfigFile()
        {
            // Opens the file only if it already exists.
            if (ConfigFileExist())
                Torbebex.Falcon.RUNTIME.Tools.OpenFileOnWindows(GetConfigPathname());
        }
        public static void CreateEmptyConfigFile()
        {
            try
            {
                // Writes a Data with its default values and replaces the shared config. Any
                // exception is only logged.
                config = new ConfigFile<Data>(GetConfigPathname());
                config.mData = new Data();
                config.SaveSettingsFile();
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
        public static string GetPlatformHostFromConfigFile()
        {
            try
            {
                config = new ConfigFile<Data>(GetConfigPathname());
                // mData starts with defaults before loading. Any exception is logged and yields
                // null, which then becomes the platform host.
                config.mData = new Data();
                config.LoadSettingsFile();
                return config.mData.serverIp;
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.ToString());
                return null;
            }
        }
       

        //CONFIG
        [System.Serializable]
        public class Data
        {
            /// <summary>
            /// Default host written by CreateEmptyConfigFile.
            /// </summary>
            public string serverIp = "https://api.platform-c.example/";

            public Data()
            {
            }
        }
        /// <summary>
        /// The ConfigFile most recently built by CreateEmptyConfigFile or
        /// GetPlatformHostFromConfigFile.
        /// </summary>
        public static ConfigFile<Data> config;
    }
}
