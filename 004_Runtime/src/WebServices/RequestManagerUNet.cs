/*
 * Queues HTTP requests built on UnityWebRequest and drives them from one MonoBehaviour that polls
 * them every frame. Static helpers such as GET, POST, PUT, HEAD, DELETE and the size and download
 * helpers create the manager object on first use, wrap the call in a cRequest subclass and append
 * it to the shared mItemList. Each frame Process starts queued requests up to
 * ItemsCanRunAtSameTime and polls the running ones. It sets each request's result from the error
 * string and response code and invokes its done callback once, then disposes and removes finished
 * entries when RemoveLastItem is set. File downloads stream through ToFileDownloadHandler straight
 * to disk, and Range headers give size probes and partial downloads.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using System;
using System.IO;

namespace Torbebex.Falcon.RUNTIME.WebServices
{
    /// <summary>
    /// Unity calls Update on this component, which runs the static Process, so requests only
    /// advance while an instance exists and is enabled.
    /// </summary>
    public class RequestManagerUNet : MonoBehaviour
    {
        /// <summary>
        /// Time.frameCount captured at the start of the most recent Process pass.
        /// </summary>
        public static int frameValue;
        /// <summary>
        /// Scroll offset of the debug panel, carried between OnGUI calls because
        /// GUILayout.BeginScrollView returns the new value each call.
        /// </summary>
        public static Vector2 scrollPosition;
        /// <summary>
        /// The manager GameObject made by InitIfNecessary; while it is non-null no second one is
        /// created.
        /// </summary>
        public static GameObject mObj = null;
        /// <summary>
        /// Set by Init from the component's Start, so IsInitialised turns true only after the
        /// manager's first Start has run.
        /// </summary>
        private static bool initDone = false;
        /// <summary>
        /// When true, finished requests are disposed and removed in Process; when false they stay
        /// in mItemList, are no longer polled, and remain visible in the debug panel.
        /// </summary>
        public static bool RemoveLastItem = true;

        /// <summary>
        /// DownloadHandlerScript that writes each received chunk to a file instead of keeping it in
        /// memory.
        /// </summary>
        public class ToFileDownloadHandler : DownloadHandlerScript
        {
            /// <summary>
            /// received counts bytes handed over by Unity, expected holds the reported content
            /// length or -1 until known, and canceled stops writes after Cancel.
            /// </summary>
            int received = 0;
            String filepath;
            FileStream fileStream;
            int expected = -1;
            bool canceled = false;

            /// <summary>
            /// The preallocated buffer goes to the base class so Unity delivers chunks into it.
            /// fmode picks Create, which truncates, or Append, which extends an existing file.
            /// </summary>
            public ToFileDownloadHandler(byte[] buffer, String filepath, FileMode fmode) : base(buffer)
            {
                this.filepath = filepath;
                // If opening fails the exception is logged and fileStream stays null, which makes
                // ReceiveData reject the first chunk.
                try
                {
                    this.fileStream = new FileStream(filepath, fmode, FileAccess.Write);
                    if (this.fileStream == null)
                    {
                        Debug.LogError("RequestManagerUNet.ToFileDownloadHandler NULL at FileStream creation filepath: " + filepath);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("[Exception] RequestManagerUNet.ToFileDownloadHandler NULL at FileStream creation filepath: " + filepath + "\n" + e.Message);
                }
            }

            /// <summary>
            /// Returning null leaves downloadHandler.data null for file downloads; callers read the
            /// file or GetReceivedLength instead.
            /// </summary>
            protected override byte[] GetData() { return null; }

            /// <summary>
            /// Returning false tells UnityWebRequest to stop the transfer; that happens for an
            /// empty chunk or when no file could be opened.
            /// </summary>
            protected override bool ReceiveData(byte[] data, int dataLength)
            {
                if (data == null || data.Length < 1 || fileStream == null)
                {
                    return false;
                }

                // Counted even after Cancel, so GetReceivedLength keeps reporting network bytes
                // while writes are skipped.
                received += dataLength;
                if (!canceled)
                {
                    // Writes only dataLength bytes, because the reused buffer can hold leftover
                    // bytes past that length.
                    fileStream?.Write(data, 0, dataLength);
                }
                return true;
            }

            /// <summary>
            /// Example: 32768 bytes received of an expected 65536 gives 0.5; with no content length
            /// reported, expected stays -1 and progress reads 0.
            /// </summary>
            protected override float GetProgress()
            {
                if (expected < 0) return 0;
                return (float)received / expected;
            }

            /// <summary>
            /// Unity calls this when the transfer finishes, closing the file so its contents are
            /// flushed before the done callback runs.
            /// </summary>
            protected override void CompleteContent()
            {
                fileStream?.Close();
            }

            /// <summary>
            /// Stores the content length Unity reports, the denominator used by GetProgress.
            /// </summary>
            [Obsolete]
            protected override void ReceiveContentLength(int contentLength)
            {
                expected = contentLength;
            }

            /// <summary>
            /// Bytes received so far, including any that arrived after Cancel; DownloadPartFile
            /// logs it on success.
            /// </summary>
            public int GetReceivedLength()
            {
                return received;
            }

            /// <summary>
            /// Lets cRequestGETFile.Stop release the file on abort; unlike Cancel it keeps the
            /// partial file.
            /// </summary>
            public void Close()
            {
                fileStream?.Close();
            }

            /// <summary>
            /// Setting canceled before closing keeps later ReceiveData calls from writing to the
            /// closed stream; the partial file is then deleted, and a failed delete is only logged.
            /// </summary>
            public void Cancel()
            {
                this.canceled = true;
                fileStream?.Close();
                try
                {
                    if (File.Exists(filepath))
                    {
                        File.Delete(filepath);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("RequestManagerUNet.Cancel On File.Delete Exception. " + ex.Message);
                }
            }
        }

        /// <summary>
        /// GETFile is a GET whose body ToFileDownloadHandler streams to disk; the value is stored
        /// in mMethod and shown by the debug panel.
        /// </summary>
        public enum eMethod
        {
            GET,
            POST,
            PUT,
            DELETE,
            HEAD,
            GETFile,
        };

        /// <summary>
        /// POST request; each constructor fills exactly one body field, and
        /// InstantiateUnityWebRequest picks the Unity Post overload from whichever field is
        /// non-null.
        /// </summary>
        public class cRequestPOST : cRequest
        {
            public cRequestPOST(string url, byte[] _bodyData, Dictionary<string, string> headerFields, requestCallback cbDone, requestCallback cbEachFrame)
            : base(url, eMethod.POST, headerFields, cbDone, cbEachFrame)
            {
                bytesData = _bodyData;
            }

            public cRequestPOST(string url, string _postData, Dictionary<string, string> headerFields, requestCallback cbDone, requestCallback cbEachFrame)
                : base(url, eMethod.POST, headerFields, cbDone, cbEachFrame)
            {
                postData = _postData;
            }

            public cRequestPOST(string url, WWWForm _formData, Dictionary<string, string> headerFields, requestCallback cbDone, requestCallback cbEachFrame)
                : base(url, eMethod.POST, headerFields, cbDone, cbEachFrame)
            {
                formData = _formData;
            }

            public cRequestPOST(string url, List<IMultipartFormSection> _listMultipartFormSections, Dictionary<string, string> headerFields, requestCallback cbDone, requestCallback cbEachFrame)
                : base(url, eMethod.POST, headerFields, cbDone, cbEachFrame)
            {
                listMultipartFormSections = _listMultipartFormSections;
            }

            /// <summary>
            /// The given boundary is passed to UnityWebRequest.Post to separate the multipart
            /// sections.
            /// </summary>
            public cRequestPOST(string url, List<IMultipartFormSection> _listMultipartFormSections, byte[] _boundary, Dictionary<string, string> headerFields, requestCallback cbDone, requestCallback cbEachFrame)
                : base(url, eMethod.POST, headerFields, cbDone, cbEachFrame)
            {
                listMultipartFormSections = _listMultipartFormSections;
                boundary = _boundary;
            }

            public cRequestPOST(string url, Dictionary<string, string> _formFields, Dictionary<string, string> headerFields, requestCallback cbDone, requestCallback cbEachFrame)
                : base(url, eMethod.POST, headerFields, cbDone, cbEachFrame)
            {
                formFields = _formFields;
            }

            /// <summary>
            /// formFields is the caller's dictionary, held by reference, so Clear also empties it
            /// for the caller.
            /// </summary>
            public override void Destroy()
            {
                base.Destroy();
                bytesData = null;
                boundary = null;
                formData = null;
                formFields?.Clear();
            }

            /// <summary>
            /// Each check reassigns www, so if several body fields were set the last matching
            /// branch would decide; the constructors above set only one. An exception is logged and
            /// leaves www null, which Process then reports as Error.
            /// </summary>
            public override void InstantiateUnityWebRequest()
            {
                try
                {
                    if (bytesData != null)
                    {
                        www = UnityWebRequest.Post(mUrl, postData);
                        // The raw bytes are sent by replacing the request's upload handler with an
                        // UploadHandlerRaw over bytesData.
                        UploadHandlerRaw uH = new UploadHandlerRaw(bytesData);
                        www.uploadHandler = uH;
                    }

                    if (postData != null)
                    {
                        www = UnityWebRequest.Post(mUrl, postData);
                    }

                    if (formData != null)
                    {
                        www = UnityWebRequest.Post(mUrl, formData);
                    }

                    if (formFields != null)
                    {
                        www = UnityWebRequest.Post(mUrl, formFields);
                    }

                    if (listMultipartFormSections != null)
                    {
                        if (boundary == null)
                        {
                            www = UnityWebRequest.Post(mUrl, listMultipartFormSections);
                        }
                        else
                        {
                            www = UnityWebRequest.Post(mUrl, listMultipartFormSections, boundary);
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }
            }

            /// <summary>
            /// Public so the debug panel can show the sizes and contents of the pending body.
            /// </summary>
            public byte[] bytesData;
            public string postData;
            public WWWForm formData;
            public List<IMultipartFormSection> listMultipartFormSections;
            public byte[] boundary;
            public Dictionary<string, string> formFields;
        }

        /// <summary>
        /// PUT with either a string or a byte-array body; each constructor sets only one of them.
        /// </summary>
        public class cRequestPUT : cRequest
        {
            public cRequestPUT(string url, string bodyData, Dictionary<string, string> headerFields, requestCallback cbDone, requestCallback cbEachFrame)
            : base(url, eMethod.PUT, headerFields, cbDone, cbEachFrame)
            {
                stringBodyData = bodyData;
            }

            public cRequestPUT(string url, byte[] bodyData, Dictionary<string, string> headerFields, requestCallback cbDone, requestCallback cbEachFrame)
            : base(url, eMethod.PUT, headerFields, cbDone, cbEachFrame)
            {
                bytesBodyData = bodyData;
            }

            public override void Destroy()
            {
                base.Destroy();
                bytesBodyData = null;
            }

            /// <summary>
            /// As for POST, a failure is logged and leaves www null, which Process reports as
            /// Error.
            /// </summary>
            public override void InstantiateUnityWebRequest()
            {
                try
                {
                    if (stringBodyData != null)
                    {
                        www = UnityWebRequest.Put(mUrl, stringBodyData);
                    }

                    if (bytesBodyData != null)
                    {
                        www = UnityWebRequest.Put(mUrl, bytesBodyData);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }
            }

            private string stringBodyData;
            private byte[] bytesBodyData;
        }

        /// <summary>
        /// HEAD request with no body; GetFileSize reads the response headers it returns.
        /// </summary>
        public class cRequestHEAD : cRequest
        {
            public cRequestHEAD(string url, Dictionary<string, string> headerFields, requestCallback cbDone, requestCallback cbEachFrame)
                : base(url, eMethod.HEAD, headerFields, cbDone, cbEachFrame)
            {
            }

            public override void InstantiateUnityWebRequest()
            {
                try
                {
                    www = UnityWebRequest.Head(mUrl);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }
            }
        }

        /// <summary>
        /// DELETE request with no body; a failure to build it is logged and leaves www null.
        /// </summary>
        public class cRequestDELETE : cRequest
        {
            public cRequestDELETE(string url, Dictionary<string, string> headerFields, requestCallback cbDone, requestCallback cbEachFrame)
                : base(url, eMethod.DELETE, headerFields, cbDone, cbEachFrame)
            {
            }

            public override void InstantiateUnityWebRequest()
            {
                try
                {
                    www = UnityWebRequest.Delete(mUrl);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }
            }
        }

        /// <summary>
        /// GET whose response goes to destinationFile through ToFileDownloadHandler, opened with
        /// the stored filemode.
        /// </summary>
        public class cRequestGETFile : cRequest
        {
            /// <summary>
            /// FileMode.Create from DownloadFile truncates; FileMode.Append from DownloadPartFile
            /// extends an existing file.
            /// </summary>
            private FileMode filemode;

            public cRequestGETFile(string url, string destinatinoFile, FileMode fmode, Dictionary<string, string> headerFields, requestCallback cbDone, requestCallback cbEachFrame)
                : base(url, eMethod.GETFile, headerFields, cbDone, cbEachFrame)
            {
                this.filemode = fmode;
                this.destinationFile = destinatinoFile;
            }

            public override void InstantiateUnityWebRequest()
            {
                try
                {
                    www = UnityWebRequest.Get(mUrl);
                    // The 64 KiB buffer bounds each chunk ReceiveData gets. The file is opened
                    // here, when the request starts, not when it is queued, so waiting downloads
                    // hold no file handles.
                    www.downloadHandler = new ToFileDownloadHandler(new byte[64 * 1024], destinationFile, filemode);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }
            }

            /// <summary>
            /// Closes the file before base.Stop aborts and calls the done callback, so the callback
            /// sees a released file; the partial file stays on disk. The cast relies on the handler
            /// set in InstantiateUnityWebRequest.
            /// </summary>
            public override void Stop()
            {
                ((ToFileDownloadHandler)(www?.downloadHandler))?.Close();
                base.Stop();
            }

        }

        /// <summary>
        /// Plain GET; the default download handler keeps the body in memory for
        /// downloadHandler.data and text.
        /// </summary>
        public class cRequestGET : cRequest
        {
            public cRequestGET(string url, Dictionary<string, string> headerFields, requestCallback cbDone, requestCallback cbEachFrame)
                : base(url, eMethod.GET, headerFields, cbDone, cbEachFrame)
            {
            }

            public override void InstantiateUnityWebRequest()
            {
                try
                {
                    www = UnityWebRequest.Get(mUrl);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }
            }
        }

        /// <summary>
        /// Maximum number of started, unfinished requests. The default 1 runs requests one at a
        /// time in list order; zero or a negative value removes the cap, but Process then starts at
        /// most one new request per frame.
        /// </summary>
        public static int ItemsCanRunAtSameTime { get; set; } = 1;

        /// <summary>
        /// Shared queue in insertion order: the helpers append, Process starts, polls and removes,
        /// and the debug panel reads it.
        /// </summary>
        public static List<cRequest> mItemList = new List<cRequest>();

        /// <summary>
        /// Unity calls Start once before the first Update, marking the manager initialised.
        /// </summary>
        private void Start()
        {
            Debug.Log("Start RequestManagerUNet");
            Init();
        }

        // Update is called once per frame
        void Update()
        {
            // Polls every queued request once per rendered frame.
            Process();
        }

        void OnQuit()
        {

        }

        /// <summary>
        /// =============================================================================
        /// Function		: InitIfNecessary
        /// 
        /// Description		: Create the RequestManagerUNet GameObject if necessary
        /// 
        /// =============================================================================
        /// </summary>
        public static void InitIfNecessary()
        {
            // Create the RequestManager object if necessary
            if (mObj == null)
            {
                // The component's Start then calls Init and its Update drives Process, so a
                // request queued now begins on a later frame, not during this call.
                mObj = new GameObject("RequestManagerUNet");
                mObj.AddComponent<RequestManagerUNet>();
            }
        }

        /// <summary>
        /// Only sets the flag; Process does not check it, so queued requests run either way.
        /// </summary>
        public static void Init()
        {
            initDone = true;
        }

        public static bool IsInitialised()
        {
            return initDone;
        }

        /// <summary>
        /// =============================================================================
        /// Function		: Process
        /// 
        /// Description		: Go through the requests and call the process function on
        /// each one.
        /// 
        /// =============================================================================
        /// </summary>
        public static void Process()
        {
            // Recorded first so frameValue names the frame of this pass.
            frameValue = Time.frameCount;

            //Count the number of requests in progress
            int itemsInProgess = 0;
            // Started and not finished counts as in progress; completion and Stop both set
            // canBeDeleted, which drops a request from this count.
            foreach (cRequest item in mItemList)
            {
                if (!item.canBeDeleted && item.mStarted)
                {
                    ++itemsInProgess;
                }
            }

            // Example: a cap of 3 with 1 running allows 2 starts this frame; a cap of 0 with 5
            // running gives 6 allowed, so exactly one more starts.
            int itemsAllowedToBeInProgress = (ItemsCanRunAtSameTime > 0) ? ItemsCanRunAtSameTime : itemsInProgess + 1;

            //Start some requests if we aren't at the maximum number of concurrent requests
            if (itemsInProgess < itemsAllowedToBeInProgress)
            {
                int itemsToStart = itemsAllowedToBeInProgress - itemsInProgess;
                int itemsStarted = 0;
                // Walks in list order, so the oldest unstarted requests start first; items already
                // flagged canBeDeleted, such as ones stopped before starting, are never started.
                foreach (cRequest item in mItemList)
                {
                    if (!item.mStarted && !item.canBeDeleted)
                    {
                        if (itemsStarted < itemsToStart)
                        {
                            item.Start();
                            ++itemsStarted;
                        }
                    }
                }
            }

            // Go through the list and call process on each one.  Any requests that have
            // finished are deleted if RemoveLastItem is set
            for (int i = 0; i < mItemList.Count; i++)
            {
                // Requests started just above are polled in this same pass.
                if (!mItemList[i].canBeDeleted)
                {
                    // A done callback that queues a new request through the helpers appends to
                    // mItemList; the index loop rereads Count, so the new item is visited in this
                    // pass but, being unstarted, returns at once.
                    mItemList[i].Process();
                }
            }

            // Runs backwards so RemoveAt does not shift items not yet visited.
            for (int i = mItemList.Count - 1; i >= 0; i--)
            {
                if (mItemList[i].canBeDeleted)
                {
                    if (RemoveLastItem)
                    {
                        // Call the destroy function to clean up the request object 
                        mItemList[i].Destroy();

                        // Remove the request from the list
                        mItemList.RemoveAt(i);

                        // A full garbage collection is forced after each removed request.
                        System.GC.Collect();
                    }
                }
            }
        }

        /// <summary>
        /// Every helper below follows this pattern: make sure the manager exists, log, build the
        /// request and append it. The request only starts in a later Process pass, and calling Stop
        /// on the returned object aborts it.
        /// </summary>
        public static cRequest GET(string url, Dictionary<string, string> headerFields, requestCallback callback, requestCallback cbEachFrame)
        {
            // Make sure the request manager has been initialised
            InitIfNecessary();

            Debug.LogWarning("UNet GET AddRequest: " + url);

            cRequest item = new cRequestGET(url, headerFields, callback, cbEachFrame);

            // Add it to the request list 
            mItemList.Add(item);

            return item;
        }

        /// <summary>
        /// fmode is passed to ToFileDownloadHandler when the request starts, not now.
        /// </summary>
        public static cRequest GETFile(string url, string destinationFile, FileMode fmode, Dictionary<string, string> headerFields, requestCallback callback, requestCallback cbEachFrame)
        {
            // Make sure the request manager has been initialised
            InitIfNecessary();

            Debug.LogWarning("UNet GETFile AddRequest: " + url);

            cRequest item = new cRequestGETFile(url, destinationFile, fmode, headerFields, callback, cbEachFrame);

            // Add it to the request list 
            mItemList.Add(item);

            return item;
        }

        /// <summary>
        /// Example: a Content-Length of "1048576" yields 1048576; a missing or non-numeric header
        /// leaves 0 while success is still reported true. The third argument is true only for an
        /// exact "bytes" Accept-Ranges value. Aborted requests are checked here because IsError
        /// does not cover Aborded.
        /// </summary>
        public static cRequest GetFileSize(string url, Action<bool, ulong, bool> cbResult)
        {
            InitIfNecessary();

            Debug.LogWarning("GetSize AddRequest: " + url);

            return HEAD(url,
                null,
                new requestCallback((r) =>
                {
                    if (r.IsError() || r.mResult == eRequestResult.Aborded)
                    {
                        cbResult?.Invoke(false, 0, false);
                    }
                    else
                    {

                        var size = r.www.GetResponseHeader("Content-Length");
                        ulong length = 0;
                        ulong.TryParse(size, out length);

                        var acceptRanges = r.www.GetResponseHeader("Accept-Ranges");
                        var acceptB = acceptRanges != null && acceptRanges == "bytes";

                        cbResult?.Invoke(true, length, acceptB);
                    }
                }),
               null);
        }

        /// <summary>
        /// Asks for only the first byte; a server that honours Range answers 206 with a
        /// Content-Range such as "bytes 0-0/5000", whose part after '/' gives 5000. If the server
        /// answers 200 without Content-Range, or with a "*" total, length stays 0 while success is
        /// reported true.
        /// </summary>
        public static cRequest GetFileSize_BasedGetinsteadHead(string url, Action<bool, ulong, bool> cbResult)
        {
            InitIfNecessary();

            Debug.LogWarning("GetSize AddRequest: " + url);

            Dictionary<string, string> headerByte = new Dictionary<string, string>();

            headerByte.Add("Range", "bytes=0-0");

            return GET(url,
                headerByte,
                new requestCallback((r) =>
                {
                    if (r.IsError() || r.mResult == eRequestResult.Aborded)
                    {
                        cbResult?.Invoke(false, 0, false);
                    }
                    else
                    {
                        ulong length = 0;
                        // Covers a request whose www was never created.
                        if (r?.www == null)
                        {
                            cbResult?.Invoke(false, length, false);
                            return;
                        }

                        var acceptRanges = r.www.GetResponseHeader("Accept-Ranges");
                        var acceptB = acceptRanges != null && acceptRanges == "bytes";

                        var contentRange = r.www.GetResponseHeader("Content-Range");
                        if (contentRange != null)
                        {
                            string[] lengthStr = contentRange.Split('/');
                            if (lengthStr.Length == 2)
                            {
                                ulong.TryParse(lengthStr[1], out length);
                            }
                        }

                        cbResult?.Invoke(true, length, acceptB);
                    }
                }),
               null);
        }

        /// <summary>
        /// The POST helpers differ only in body type, which selects the cRequestPOST constructor
        /// and so the Unity Post overload used at start time.
        /// </summary>
        public static cRequest POST(string url, WWWForm formData, Dictionary<string, string> headerFields, requestCallback callback, requestCallback cbEachFrame)
        {
            InitIfNecessary();
            Debug.LogWarning("POST AddRequest: " + url);

            cRequest item = new cRequestPOST(url, formData, headerFields, callback, cbEachFrame);
            mItemList.Add(item);
            return item;
        }

        public static cRequest POST(string url, Dictionary<string, string> formsFields, Dictionary<string, string> headerFields, requestCallback callback, requestCallback cbEachFrame)
        {
            InitIfNecessary();
            Debug.LogWarning("UNet POST AddRequest: " + url);

            cRequest item = new cRequestPOST(url, formsFields, headerFields, callback, cbEachFrame);
            mItemList.Add(item);
            return item;
        }

        public static cRequest POST(string url, string postData, Dictionary<string, string> headerFields, requestCallback callback, requestCallback cbEachFrame)
        {
            InitIfNecessary();
            Debug.LogWarning("UNet POST AddRequest: " + url);

            cRequest item = new cRequestPOST(url, postData, headerFields, callback, cbEachFrame);
            mItemList.Add(item);
            return item;
        }

        public static cRequest POST(string url, List<IMultipartFormSection> listMultipartFormSections, Dictionary<string, string> headerFields, requestCallback callback, requestCallback cbEachFrame)
        {
            InitIfNecessary();
            Debug.LogWarning("UNet POST AddRequest: " + url);

            cRequest item = new cRequestPOST(url, listMultipartFormSections, headerFields, callback, cbEachFrame);
            mItemList.Add(item);
            return item;
        }

        public static cRequest POST(string url, List<IMultipartFormSection> listMultipartFormSections, byte[] boundary, Dictionary<string, string> headerFields, requestCallback callback, requestCallback cbEachFrame)
        {
            InitIfNecessary();
            Debug.LogWarning("UNet POST AddRequest: " + url);

            cRequest item = new cRequestPOST(url, listMultipartFormSections, boundary, headerFields, callback, cbEachFrame);
            mItemList.Add(item);
            return item;
        }

        public static cRequest POST(string url, byte[] body, Dictionary<string, string> headerFields, requestCallback callback, requestCallback cbEachFrame)
        {
            InitIfNecessary();
            Debug.LogWarning("UNet POST AddRequest: " + url);

            cRequest item = new cRequestPOST(url, body, headerFields, callback, cbEachFrame);
            mItemList.Add(item);
            return item;
        }

        /// <summary>
        /// PUT helpers: the string or byte-array overload picks which body field cRequestPUT fills.
        /// </summary>
        public static cRequest PUT(string url, string bodyData, Dictionary<string, string> headerFields, requestCallback callback, requestCallback cbEachFrame)
        {
            InitIfNecessary();
            Debug.LogWarning("UNet PUT AddRequest: " + url);

            cRequest item = new cRequestPUT(url, bodyData, headerFields, callback, cbEachFrame);
            mItemList.Add(item);
            return item;
        }

        public static cRequest PUT(string url, byte[] bodyData, Dictionary<string, string> headerFields, requestCallback callback, requestCallback cbEachFrame)
        {
            InitIfNecessary();
            Debug.LogWarning("UNet PUT AddRequest: " + url);

            cRequest item = new cRequestPUT(url, bodyData, headerFields, callback, cbEachFrame);
            mItemList.Add(item);
            return item;
        }

        /// <summary>
        /// HEAD helper; GetFileSize builds on it.
        /// </summary>
        public static cRequest HEAD(string url, Dictionary<string, string> headerFields, requestCallback callback, requestCallback cbEachFrame)
        {
            InitIfNecessary();
            Debug.LogWarning("UNet HEAD AddRequest: " + url);

            cRequest item = new cRequestHEAD(url, headerFields, callback, cbEachFrame);
            mItemList.Add(item);
            return item;
        }

        /// <summary>
        /// DELETE helper; no body is sent.
        /// </summary>
        public static cRequest DELETE(string url, Dictionary<string, string> headerFields, requestCallback callback, requestCallback cbEachFrame)
        {
            InitIfNecessary();
            Debug.LogWarning("UNet DELETE AddRequest: " + url);

            cRequest item = new cRequestDELETE(url, headerFields, callback, cbEachFrame);
            mItemList.Add(item);
            return item;
        }

        /// <summary>
        /// The whole body is kept in memory and handed to cbResult as downloadHandler.data with an
        /// empty error string; on error the data is null and the error text is passed. A stopped
        /// request takes the success branch with mResult Aborded.
        /// </summary>
        public static cRequest DownloadFile(string url, Action<eRequestResult, byte[], string> cbResult, requestCallback cbEachFrame)
        {
            InitIfNecessary();

            return GET(url,
                    null,
                    new requestCallback((r) =>
                    {
                        if (r.IsError())
                        {
                            cbResult?.Invoke(r.mResult, null, r.www?.error);
                        }
                        else
                        {
                            cbResult?.Invoke(r.mResult, r.www?.downloadHandler.data, "");
                        }
                    }),
                    cbEachFrame);
        }

        /// <summary>
        /// FileMode.Create creates or truncates destFile when the request starts; the callback gets
        /// only the result and error text, since the handler keeps no data in memory.
        /// </summary>
        public static cRequest DownloadFile(string url, string destFile, Action<eRequestResult, string> cbResult, requestCallback cbEachFrame)
        {
            Debug.Log("RequestManagerUNet.DownloadFile : " + url + "\n" + destFile);

            InitIfNecessary();

            return GETFile(url,
                destFile,
                 FileMode.Create,
                 null,
                 new requestCallback((r) =>
                 {
                     if (r.IsError())
                     {
                         cbResult?.Invoke(r.mResult, r.www?.error);
                     }
                     else
                     {
                         cbResult?.Invoke(r.mResult, "");
                     }
                 }),
                 cbEachFrame);
        }

        /// <summary>
        /// The Range end is inclusive: start 1000 with len 500 sends "bytes=1000-1499", which is
        /// 500 bytes. Success needs 200 or 206, so a server that ignores Range and returns the
        /// whole file also succeeds here.
        /// </summary>
        public static cRequest DownloadPartFile(string url, ulong start, ulong len, Action<eRequestResult, byte[], string> cbResult, requestCallback cbEachFrame)
        {
            InitIfNecessary();

            Dictionary<string, string> headerByte = new Dictionary<string, string>();

            headerByte.Add("Range", "bytes=" + start + "-" + (start + len - 1));

            return GET(url,
                    headerByte,
                    new requestCallback((r) =>
                    {
                        if (r.IsError())
                        {
                            cbResult?.Invoke(r.mResult, null, r.www?.error);
                        }
                        else
                        {
                            Debug.Log("DownloadPartFile - receivedData len = " + r.www.downloadHandler.data.Length);

                            cbResult?.Invoke(r.mResult, r.www.downloadHandler.data, "");
                        }
                    }),
                    cbEachFrame);
        }

        /// <summary>
        /// Appends the range to destFile, so a file is rebuilt from parts queued in order; with the
        /// default cap of 1 they also run in that order.
        /// </summary>
        public static cRequest DownloadPartFile(string url, string destFile, ulong start, ulong len, Action<eRequestResult, string> cbResult, requestCallback cbEachFrame)
        {
            InitIfNecessary();

            Dictionary<string, string> headerByte = new Dictionary<string, string>();

            headerByte.Add("Range", "bytes=" + start + "-" + (start + len - 1));

            return GETFile(url,
                destFile,
                 FileMode.Append,
                 headerByte,
                 new requestCallback((r) =>
                 {
                     if (r.IsError())
                     {
                         cbResult?.Invoke(r.mResult, r.www?.error);
                     }
                     else
                     {
                         ToFileDownloadHandler toFileResult = (ToFileDownloadHandler)r.www.downloadHandler;
                         Debug.Log("DownloadPartFile - receivedData len = " + toFileResult.GetReceivedLength());

                         cbResult?.Invoke(r.mResult, "");
                     }
                 }),
                 cbEachFrame);
        }

        public static GUIStyle style;

        /// <summary>
        /// IMGUI debug panel, so it has to be called from an OnGUI callback. The RemoveLastItem
        /// toggle is drawn even outside Play mode; the request list only in it.
        /// </summary>
        public static void DoGUI_RequestUnet()
        {
            // GUIStyle is a class, so this holds the skin's own box style and the colour and
            // alignment changes apply to GUI.skin.box itself.
            style = GUI.skin.box;
            style.normal.textColor = Color.white;
            style.alignment = TextAnchor.UpperLeft;

            GUI.color = Color.white;
            GUILayout.Label("REQUEST UNET");

            RemoveLastItem = GUILayout.Toggle(RemoveLastItem, "RemoveLastItem automaticaly");

            if (!Application.isPlaying)
            {
                return;
            }

            // Fixed 850 by 600 scroll area; scrollPosition carries its offset between frames.
            scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(850), GUILayout.Height(600));

            // Here it is only a running index printed above each entry, not a count of active
            // requests.
            int itemsInProgess = 0;
            foreach (cRequest item in mItemList)
            {
                GUI.color = Color.white;
                GUILayout.Space(10);
                GUILayout.Label(itemsInProgess + " ---------------------------------------");

                GUI.color = Color.cyan;
                GUI.skin.box = style;
                GUI.skin.textArea = style;
                GUILayout.TextArea(item.mMethod + " - " + item.mUrl, GUILayout.Width(800));

                GUI.color = Color.white;
                GUILayout.Label("HEADER");
                foreach (KeyValuePair<string, string> entry in item.mHeaderFields)
                {
                    GUILayout.Label("   " + entry.Key + " : " + entry.Value);
                }

                if (item.mMethod == eMethod.POST)
                {

                    // Only cRequestPOST passes eMethod.POST to the base constructor, so the cast
                    // holds for POST entries.
                    cRequestPOST postItem = (cRequestPOST)item;
                    GUILayout.Label("bytesData (bytes): " + ((postItem.bytesData == null) ? "NULL" : "" + postItem.bytesData.Length) + " bytes");

                    GUILayout.Label("postData (string): " + ((postItem.postData != null) ? postItem.postData : "NULL"));

                    GUILayout.Label("boundary (bytes): " + ((postItem.boundary == null) ? "NULL" : "" + postItem.boundary.Length) + " bytes");

                    if (postItem.listMultipartFormSections != null)
                    {
                        GUILayout.Label("Multipart Form Sections");
                        foreach (var form in postItem.listMultipartFormSections)
                        {
                            GUILayout.Label("   " + form.sectionName + " : Data " + ((form.sectionData == null) ? "NULL" : "" + form.sectionData.Length) + " bytes");
                        }
                    }

                    GUILayout.Label("FORM");
                    if (postItem.formFields != null)
                    {
                        foreach (KeyValuePair<string, string> entry in postItem.formFields)
                        {
                            GUILayout.Label("   " + entry.Key + " : " + entry.Value);
                        }
                    }
                }


                GUILayout.BeginHorizontal();
                if (GUILayout.Button("Copy clipboard", GUILayout.Width(100)))
                {
                    GUIUtility.systemCopyBuffer = item.mUrl;
                }
                GUILayout.EndHorizontal();

                if (item.www != null)
                {
                    if (item.www.isDone)
                    {
                        if (!string.IsNullOrEmpty(item.www.error))
                        {
                            GUI.color = Color.red;
                            GUILayout.TextArea(item.www.error, GUILayout.Width(800));

                            GUI.color = Color.white;

                            GUILayout.BeginHorizontal();
                            if (GUILayout.Button("Copy clipboard", GUILayout.Width(100)))
                            {
                                GUIUtility.systemCopyBuffer = item.www.error;
                            }
                            GUILayout.EndHorizontal();
                        }
                        else
                        {
                            GUI.color = Color.green;

                            if (item.www.downloadHandler != null && item.www.downloadHandler.text != null)
                            {
                                // Responses of 500 characters or more show as "..." to keep the
                                // panel small; Copy clipboard still copies the full text.
                                GUILayout.TextArea((item.www.downloadHandler.text.Length < 500) ? item.www.downloadHandler.text :
                                    "...", GUILayout.Width(800));
                            }

                            GUI.color = Color.white;

                            GUILayout.BeginHorizontal();
                            if (GUILayout.Button("Copy clipboard", GUILayout.Width(100)))
                            {
                                GUIUtility.systemCopyBuffer = item.www.downloadHandler.text;
                            }
                            if (GUILayout.Button("Json Url", GUILayout.Width(100)))
                            {
                                // Opens an external JSON formatter page in the browser with the
                                // request URL appended after '#'.
                                Application.OpenURL("https://jsonformatter.curiousconcept.com/#" + item.www.url);
                            }
                            GUILayout.EndHorizontal();
                        }

                        GUI.color = Color.white;
                    }
                    else
                    {
                        // Shown while the request exists but has not finished.
                        GUILayout.Label("Progress Download: " + item.www.downloadProgress);
                        GUILayout.Label("Progress Upload: " + item.www.uploadProgress);
                    }

                }

                GUI.color = Color.white;
                // Display only: the toggles' return values are discarded, so the flags cannot be
                // changed here.
                GUILayout.Toggle(item.canBeDeleted, "canBeDeleted");
                GUILayout.Toggle(item.mStarted, "mStarted");

                ++itemsInProgess;
            }

            GUILayout.EndScrollView();
        }

        /// <summary>
        /// Receives the request itself, so callbacks read www, mResult and the download handler
        /// from it.
        /// </summary>
        public delegate void requestCallback(cRequest req);

        /// <summary>
        /// Running until Process or Stop sets an outcome; Aborded comes only from Stop.
        /// </summary>
        public enum eRequestResult
        {
            Running,
            Complete,
            Error,
            Aborded,
        };

        /// <summary>
        /// Base of every request type: holds the UnityWebRequest, the callbacks and the flags
        /// Process reads, while subclasses only build www in InstantiateUnityWebRequest.
        /// </summary>
        public abstract class cRequest
        {
            public cRequest(string url, eMethod method, Dictionary<string, string> headerFields, requestCallback cbDone, requestCallback cbEachFrame)
            {
                mUrl = url;
                mCallbackDone = cbDone;
                mCallbackEachFrame = cbEachFrame;
                canBeDeleted = false;
                mStarted = false;
                mResult = eRequestResult.Running;
                mMethod = method;

                // Headers are copied into this request's own dictionary, so the caller may reuse
                // or change headerFields afterwards; null means no extra headers.
                if (headerFields != null)
                {
                    foreach (KeyValuePair<string, string> entry in headerFields)
                    {
                        mHeaderFields.Add(entry.Key, entry.Value);
                    }
                }
            }

            public virtual void Destroy()
            {
                try
                {
                    www?.Dispose();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }
                www = null;
                mHeaderFields.Clear();
            }

            /// <summary>
            /// Called by the manager when a slot is free. www must exist before headers are set,
            /// and headers must be set before SendWebRequest. mStarted is set even if creation
            /// failed, so Process then finds www null and reports Error.
            /// </summary>
            public void Start()
            {
                Debug.Log("UNet cRequest Start : " + mUrl);
                // Send the request
                InstantiateUnityWebRequest();

                mStarted = true;

                foreach (KeyValuePair<string, string> entry in mHeaderFields)
                {
                    Debug.Log("UNet cRequest SetRequestHeader : " + entry.Key);
                    www?.SetRequestHeader(entry.Key, entry.Value);
                }

                try
                {
                    asyncOperation = this.www?.SendWebRequest();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }
            }

            /// <summary>
            /// Does nothing once an outcome is set, so it cannot override Complete or Error and
            /// fires the done callback at most once. An unstarted request is still marked Aborded
            /// and called back, and the manager then never starts it.
            /// </summary>
            public virtual void Stop()
            {
                if (mResult != eRequestResult.Running)
                {
                    return;
                }

                // Mark that the request can be deleted
                canBeDeleted = true;
                try
                {
                    this.www?.Abort();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }
                mResult = eRequestResult.Aborded;
                if (mCallbackDone != null)
                {
                    mCallbackDone(this);
                }
            }

            /// <summary>
            /// Aborded does not count as an error here; callers check it separately.
            /// </summary>
            public bool IsError()
            {
                return mResult == eRequestResult.Error;
            }

            /// <summary>
            /// =============================================================================
            /// Function		: Process
            /// 
            /// Description		: Keep track of the request, and call the callback when it
            /// is complete.
            /// 
            /// =============================================================================
            /// </summary>
            public void Process()
            {
                if (!mStarted)
                {
                    // nothing yet to do
                    return;
                }

                // A null www after Start means creation failed, and it falls to the error branch
                // below.
                if (www == null || www.isDone)
                {
                    if (www != null && string.IsNullOrEmpty(www.error))
                    {
                        // Only 200 and 206 count as success; 206 is the answer to the Range
                        // requests above. Any other code that comes with an empty error string is
                        // still recorded as Error.
                        if (www.responseCode == 200 || www.responseCode == 206)
                        {
                            Debug.LogWarning("Request Done: " + www.url);
                            mResult = eRequestResult.Complete;
                        }
                        else
                        {
                            Debug.LogWarning("Request Response ERROR: " + www.error + " [code http: " + www.responseCode + "]" +
                                 "\nOn URL: " + www.url);
                            mResult = eRequestResult.Error;
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Request Response ERROR: " + www?.error + " [code http: " + www?.responseCode + "]" +
                                 "\nOn URL: " + mUrl);

                        mResult = eRequestResult.Error;
                    }

                    // Mark this request for deletion
                    canBeDeleted = true;

                    // Call the callback function
                    if (mCallbackDone != null)
                    {
                        // Runs once per request, because the manager skips items flagged
                        // canBeDeleted on later passes.
                        mCallbackDone(this);
                    }
                }
                else
                {
                    if (mCallbackEachFrame != null)
                    {
                        // Called on every pass while the transfer is in flight, for example to
                        // show downloadProgress.
                        mCallbackEachFrame(this);
                    }
                }
            }

            /// <summary>
            /// Created in InstantiateUnityWebRequest and disposed and set to null in Destroy;
            /// callbacks can read it until then.
            /// </summary>
            public UnityWebRequest www;
            public AsyncOperation asyncOperation;

            /// <summary>
            /// Set on completion or by Stop; it takes the request out of starting, polling and the
            /// running count.
            /// </summary>
            public bool canBeDeleted;
            public string mUrl;
            private requestCallback mCallbackDone;
            private requestCallback mCallbackEachFrame;
            /// <summary>
            /// Set by Start; together with canBeDeleted false it marks the request as running.
            /// </summary>
            public bool mStarted;
            public eMethod mMethod;
            public eRequestResult mResult;
            /// <summary>
            /// The request's own dictionary, filled in the constructor and applied to www in Start.
            /// </summary>
            public Dictionary<string, string> mHeaderFields = new Dictionary<string, string>();

            // GETFile
            public string destinationFile;

            /// <summary>
            /// Called from Start; it must assign www, or leave it null on failure so Process
            /// reports Error.
            /// </summary>
            public abstract void InstantiateUnityWebRequest();
        }
    }
}
