/*
 * Queues GET and POST web requests, runs them one at a time from a frame loop, and draws an IMGUI
 * panel to inspect them. Callers add a cRequest through an AddRequest overload; a form or a field
 * dictionary makes it a POST, otherwise it is a GET. The static Process must be called from
 * elsewhere each frame: it starts the next pending request when none is running, lets each live
 * request poll its UnityWebRequest, and, only while RemoveLastItem is on, disposes and drops
 * finished ones. Each request fires its completion callback once when done and its per-frame
 * callback while pending.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.Networking;

namespace Torbebex.Falcon.RUNTIME.WebServices {
    /// <summary>
    /// Plain static class, not a component, so it has no update loop of its own.
    /// </summary>
    public class RequestManager {
        private static bool initDone = false;
        /// <summary>
        /// Off by default: finished requests then stay in mItemList with their UnityWebRequest, so
        /// DoGUI_Request can still show their responses. The toggle in DoGUI_Request sets it.
        /// </summary>
        public static bool RemoveLastItem = false;
        /// <summary>
        /// List order is the order in which requests are started.
        /// </summary>
        public static List<cRequest> mItemList = new List<cRequest>();
        public static int frameValue;
        /// <summary>
        /// GUI state for DoGUI_Request, kept static so the scroll offset survives between OnGUI
        /// calls.
        /// </summary>
        public static UnityEngine.Vector2 scrollPosition;
        public static GUIStyle style;

        public delegate void requestCallback(cRequest req);

        //======================================================
        public class cRequest {
            /// <summary>
            /// Null until Start; stays null if creation failed, which IsError then reports as an
            /// error.
            /// </summary>
            public UnityWebRequest www;
            /// <summary>
            /// Set when the request finishes, fails to start, or is stopped; from then on the
            /// manager no longer calls its Process.
            /// </summary>
            public bool canBeDeleted;
            public string mUrl;
            public requestCallback mCallback;
            public requestCallback mCallbackEachFrame;
            /// <summary>
            /// Non-null makes Start send a POST; null means GET.
            /// </summary>
            public WWWForm mForm;
            /// <summary>
            /// Kept for display in DoGUI_Request; the request itself uses mForm built from it.
            /// </summary>
            public Dictionary<string, string> mFormFields;
            public bool mStarted;

            //-------------------------------------------
            public cRequest(string url, requestCallback cb, requestCallback cbEachFrame) {
                mUrl = url;
                mCallback = cb;
                mCallbackEachFrame = cbEachFrame;
                canBeDeleted = false;
                mForm = null;
                mStarted = false;
            }

            //-------------------------------------------
            public cRequest(string url, WWWForm form, requestCallback cb, requestCallback cbEachFrame) {
                mUrl = url;
                mCallback = cb;
                mCallbackEachFrame = cbEachFrame;
                canBeDeleted = false;
                mForm = form;
                mStarted = false;
            }

            //-------------------------------------------
            public cRequest(string url, Dictionary<string, string> formFields, requestCallback cb, requestCallback cbEachFrame) {
                mUrl = url;
                mCallback = cb;
                mCallbackEachFrame = cbEachFrame;
                canBeDeleted = false;
                mFormFields = formFields;
                mStarted = false;

                // Copies each pair into a new form, so the request goes out as a POST even if the
                // dictionary is empty; a null dictionary throws in the loop.
                mForm = new WWWForm();
                foreach (var item in formFields) {
                    mForm.AddField(item.Key, item.Value);
                }
            }

            //-------------------------------------------
            public class CustomCertificateHandler : CertificateHandler {
                private static readonly string PUB_KEY = "";

                /// <summary>
                /// Validate the specified certificate data.
                /// </summary>
                /// <param name="certificateData">Certificate data.</param>
                protected override bool ValidateCertificate(byte[] certificateData) {
                    // Missing or empty data is rejected without parsing.
                    if (certificateData == null || certificateData.Length == 0)
                        return false;

                    try {
                        // Accepts the certificate only if X509Chain can build a chain for it; data
                        // that cannot be parsed as a certificate is rejected through the catch.
                        using (var certificate = new X509Certificate2(certificateData))
                        using (var chain = new X509Chain()) {
                            // NoCheck means chain building does not look up revocation status.
                            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                            return chain.Build(certificate);
                        }
                    } catch (System.Security.Cryptography.CryptographicException) {
                        return false;
                    }
                }
            }


            //-------------------------------------------
            public void Start() {
                // Set first so the manager counts this request as running; the failure branch
                // below resets it.
                mStarted = true;

                www = null;

                try {
                    if (mForm != null) {
                        www = UnityWebRequest.Post(mUrl, mForm);
                    } else {
                        www = UnityWebRequest.Get(mUrl);
                    }

                    // Starts the transfer asynchronously; completion is detected later by Process
                    // polling isDone.
                    www.SendWebRequest();
                } catch (System.Exception ex) {
                    Debug.LogError("WWW exception: " + ex.ToString());
                }

                // Only a null www, from an exception before assignment, lands here: the request is
                // marked deletable and the completion callback fires at once inside Start, with
                // www still null.
                if (www == null) {
                    mStarted = false;
                    canBeDeleted = true;
                    Debug.LogWarning("Request Response ERROR: Enable to create www instance for url: " + mUrl + "   " + (mForm != null ? "Using FORM (=POST)" : ""));
                    if (mCallback != null)
                        mCallback(this);
                }

            }

            //-------------------------------------------
            public void Stop() {
                // Only sets the flag, so the manager skips its processing and, with RemoveLastItem
                // on, disposes and removes it.
                canBeDeleted = true;
            }

            //-------------------------------------------
            public bool IsError() {
                if (!canBeDeleted)
                    Debug.LogWarning("IsError can be done because not finish !");
                if (!canBeDeleted)
                    return false;

                return (!string.IsNullOrEmpty(www?.error ?? "WWW null"));
            }

            //-------------------------------------------
            public void Process() {
                if (mStarted && www != null) {
                    if (www.isDone) {
                        if (string.IsNullOrEmpty(www.error))
                            Debug.LogWarning("Request Response: " + www.downloadHandler.text + ".  Data byte len: " + www.downloadedBytes + "\nFrom Url:\n" + www.url);
                        else
                            Debug.LogWarning("Request Response ERROR: " + www.error + "\nOn URL: " + www.url);

                        // Set before the callback so the callback sees the request as finished and
                        // IsError gives a real answer; the manager then skips it, so the callback
                        // runs once.
                        canBeDeleted = true;
                        if (mCallback != null)
                            mCallback(this);
                    }
                    else 
                        if (mCallbackEachFrame != null)
                            mCallbackEachFrame(this);
                }
            }
            
        }

        //======================================================
        public static void Init() {
            initDone = true;
        }

        //======================================================
        public static bool IsInitialised() {
            return initDone;
        }

        //======================================================
        public static void Process() {
            // Frame number of the latest Process call.
            frameValue = Time.frameCount;

            // Start pending Items
            {
                int nbItemRunning = 0;
                foreach (var item in mItemList)
                    if (!item.canBeDeleted && item.mStarted)
                        nbItemRunning++;

                int nbLaunch = 1; // Attention: doit être = 1, cela corrige le bug détecté sur WebGL mais provoque aussi un bug de progress sur le HUD de détails. Attention maxTotalConnection doit aussi devenir = 1
                // With nbLaunch at 1, nothing starts while a request is running; with 0 running
                // there is 1 slot, and the first eligible entry in list order starts.
                if (nbItemRunning < nbLaunch) {
                    int nbCanBeLaunched = nbLaunch - nbItemRunning;

                    int cptStarted = 0;
                    foreach (var item in mItemList) {
                        // Requests already marked deletable are never started, which covers ones
                        // stopped before starting.
                        if (!item.mStarted && !item.canBeDeleted && cptStarted < nbCanBeLaunched) {
                            item.Start();

                            cptStarted++;
                        }
                    }
                }
            }

            // Do process items
            for (int i = 0; i < mItemList.Count; i++) {
                // Start ran earlier in this same call, so a newly started request is polled in the
                // same frame.
                if (!mItemList[i].canBeDeleted)
                    mItemList[i].Process();
            }

            // Remove terminated items
            for (int i = mItemList.Count - 1; i >= 0; i--) {
                // Walks backwards so RemoveAt keeps the remaining indexes valid; the
                // UnityWebRequest is disposed before the entry is dropped.
                if (mItemList[i].canBeDeleted && RemoveLastItem) {
                    mItemList[i].www?.Dispose();
                    mItemList.RemoveAt(i);
                }
            }
        }

        //======================================================
        public static cRequest AddRequest(string url, requestCallback callback) {
            // Convenience overloads pass a null per-frame callback.
            return AddRequest(url, callback, null);
        }

        //======================================================
        public static cRequest AddRequest(string url, requestCallback callback, requestCallback cbEachFrame) {
            // Only queued here; the request starts in a later Process call.
            Debug.LogWarning("GET AddRequest: " + url);

            cRequest newitem = new cRequest(url, callback, cbEachFrame);
            mItemList.Add(newitem);

            return newitem;
        }

        //======================================================
        public static cRequest AddRequest(string url, WWWForm form, requestCallback callback) {
            return AddRequest(url, form, callback, null);
        }
        //======================================================
        public static cRequest AddRequest(string url, WWWForm form, requestCallback callback, requestCallback cbEachFrame) {
            Debug.LogWarning("POST AddRequest: " + url);

            // A null form here makes the request a GET in Start.
            cRequest newitem = new cRequest(url, form, callback, cbEachFrame);
            mItemList.Add(newitem);

            return newitem;
        }


        //======================================================
        public static cRequest AddRequest(string url, Dictionary<string, string> formFields, requestCallback callback) {
            return AddRequest(url, formFields, callback, null);
        }

        //======================================================
        public static cRequest AddRequest(string url, Dictionary<string, string> formFields, requestCallback callback, requestCallback cbEachFrame) {
            Debug.LogWarning("POST AddRequest: " + url);

            // The constructor builds a WWWForm from the dictionary right away, so this overload
            // always produces a POST.
            cRequest newitem = new cRequest(url, formFields, callback, cbEachFrame);
            mItemList.Add(newitem);

            return newitem;
        }

        //======================================================
        static public int DoGUI_Request() {
            // Must be called during an OnGUI pass since it uses GUILayout. GUIStyle is a reference
            // type, so this edits the active skin's box style itself, not a copy.
            style = GUI.skin.box;
            style.normal.textColor = Color.white;
            style.alignment = TextAnchor.UpperLeft;

            GUI.color = Color.white;
            GUILayout.Label("REQUEST");

            // The toggle is drawn even outside play mode.
            RemoveLastItem = GUILayout.Toggle(RemoveLastItem, "RemoveLastItem automaticaly");

            // Returns before BeginScrollView, so no EndScrollView is owed outside play mode.
            if (!Application.isPlaying)
                return 0;

            scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(850), GUILayout.Height(600));

            int cpt = 0;
            foreach (var item in mItemList) {
                GUI.color = Color.white;

                GUILayout.Space(10);
                GUILayout.Label(cpt.ToString() + " ---------------------------------------");

                GUI.color = Color.cyan;
                // Puts the box style on the skin's text area too, so the TextAreas below draw with
                // it.
                GUI.skin.box = style;
                GUI.skin.textArea = style;
                GUILayout.TextArea(item.mUrl, GUILayout.Width(800));

                GUI.color = Color.white;
                GUILayout.BeginHorizontal();
                if (GUILayout.Button("Copy clipboard", GUILayout.Width(100)))
                    GUIUtility.systemCopyBuffer = item.mUrl;
                
                GUILayout.EndHorizontal();


                // Lists the form's HTTP headers, not its fields; field values appear below only
                // for dictionary-built requests.
                if (item.mForm != null) {
                    GUI.color = Color.white;
                    GUILayout.Label("FORMS: " + item.mForm.headers.Count);
                    foreach (var i in item.mForm.headers) {
                        GUILayout.Label(i.Key + " : " + i.Value);
                    }
                }

                GUI.color = Color.white;
                GUILayout.Label((item.mForm != null ? "POST" : "GET"));
                if (item.mFormFields != null) {
                    GUILayout.Label("FORMS Fields");
                    foreach (var i in item.mFormFields) {
                        GUILayout.BeginHorizontal();
                        if (GUILayout.Button("Copy clipboard", GUILayout.Width(100)))
                            GUIUtility.systemCopyBuffer = i.Value;
                        GUILayout.Label("   " + i.Key + " : " + i.Value);
                        GUILayout.EndHorizontal();

                    }
                }
                // The response area appears only once Start has created www: the error in red,
                // otherwise the body in green, or the progress values while pending.
                if (item.www != null) {
                    if (item.www.isDone) {
                        if (!string.IsNullOrEmpty(item.www.error)) {
                            GUI.color = Color.red;
                            GUILayout.TextArea(item.www.error, GUILayout.Width(800));

                            GUI.color = Color.white;
                            GUILayout.BeginHorizontal();
                            if (GUILayout.Button("Copy clipboard", GUILayout.Width(100)))
                                GUIUtility.systemCopyBuffer = item.www.error;

                            GUILayout.EndHorizontal();

                        }
                        else {
                            GUI.color = Color.green;
                            GUILayout.TextArea(item.www.downloadHandler.text, GUILayout.Width(800));

                            GUI.color = Color.white;
                            GUILayout.BeginHorizontal();
                            if (GUILayout.Button("Copy clipboard", GUILayout.Width(100)))
                                GUIUtility.systemCopyBuffer = item.www.downloadHandler.text;

                            if (GUILayout.Button("Json Url", GUILayout.Width(100)))
                                Application.OpenURL("https://jsonformatter.curiousconcept.com/#" + item.www.url);

                            GUILayout.EndHorizontal();

                        }
                        GUI.color = Color.white;
                    } else {
                        GUILayout.Label("Progress: " + item.www.downloadProgress);
                        GUILayout.Label("UploadProgress: " + item.www.uploadProgress);
                    }
                }


                GUI.color = Color.white;

                // These toggles only display the flags; their return values are ignored, so
                // clicking changes nothing.
                GUILayout.Toggle(item.canBeDeleted, "canBeDeleted");
                GUILayout.Toggle(item.mStarted, "mStarted");

                cpt++;
            }
            GUILayout.EndScrollView();

            // Number of requests listed; 0 is returned earlier outside play mode.
            return cpt;
        }


    }
}
