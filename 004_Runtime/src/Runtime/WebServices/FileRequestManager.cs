/*
 * Queues file downloads and uploads and drives the download queue from Unity's frame loop. Each
 * download call creates a cFileDownload, appends it to a static list and makes sure a host
 * GameObject exists. That object's Update calls Process every frame, which starts waiting items
 * while fewer than ten are running, advances the live ones, then drops finished ones. Uploads skip
 * the queue: the file is read whole into memory and passed to RequestManagerUNet.PUT, whose
 * callbacks are turned into the caller's result and progress callbacks. On quit, each queued
 * download is asked to save itself.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.Networking;

namespace Torbebex.Falcon.RUNTIME.WebServices {
    public class FileRequestManager : MonoBehaviour{

        /// <summary>
        /// Host object created lazily by InitIfNecessary; a non-null value is what stops a second
        /// host being made, and a destroyed object compares equal to null under Unity's overloaded
        /// comparison, so the next call makes a new one.
        /// </summary>
        public static GameObject mObj = null;
        /// <summary>
        /// Set only by Init, which the component's Start calls, so it turns true once Unity has
        /// started the host rather than when the host is created.
        /// </summary>
        static bool initDone = false;

        const int ItemsCanRunAtSameTime = 10;  // Attention, cette limite de cnx simultanées peut aussi être limité par https://docs.unity3d.com/ScriptReference/Networking.UnityWebRequest-maximumRedirects.html  et par ServicePointManager.DefaultConnectionLimit
        /// <summary>
        /// Shared download queue: the two download methods append to it, and Process removes
        /// entries once mCanBeDeleted is set. No locking is done around it.
        /// </summary>
        static List<cFileDownload> mItemList = new List<cFileDownload>();
        /// <summary>
        /// Snapshot of Time.frameCount taken at the start of every Process call.
        /// </summary>
        public static int frameValue;

        // ===============================================================================
        void Start()
        {
            Debug.Log("Start FileRequestManager");
            Init();
        }

        // ===============================================================================
        void Update()
        {
            // Runs the whole queue once per frame; without this host nothing in mItemList would
            // start or advance.
            Process();
        }

        // ===============================================================================
        void OnApplicationQuit()
        {
            // Save remaining download
            foreach ( var item in mItemList)
                item.SaveImmeditaly();
        }

        // ===============================================================================
        static public void InitIfNecessary()   // from Unity Main Thread
        {
            if (mObj == null)   // On first time launch, create a new GameObject for process update/saving
            {
                mObj = new GameObject("FileRequestManager");
                mObj.AddComponent<FileRequestManager>();
            }
        }

        // ===============================================================================
        static public void Init() 
        {
            initDone = true;
        }

        // ===============================================================================
        static public bool IsInitialised()
        {
            return initDone;
        }

        // ===============================================================================
        static public void Process()
        {
            frameValue = Time.frameCount;

            // Search how many http request are actually running
            int nbItemRunning = 0;
            // Running means started and not yet marked deletable; finished items stay in the list
            // until the removal pass at the end.
            foreach (var item in mItemList)
                if (!item.mCanBeDeleted && item.IsStarted())
                    nbItemRunning++;

            if (nbItemRunning < ItemsCanRunAtSameTime)
            {
                // For example, with 7 running, nbCanBeLaunched is 3, so at most the first 3
                // unstarted items in list order start this frame and later ones wait, giving
                // first-in first-out order.
                int nbCanBeLaunched = ItemsCanRunAtSameTime - nbItemRunning;

                // Start new item
                int cptStarted = 0;
                foreach (var item in mItemList)
                {
                    if (!item.IsStarted() && cptStarted < nbCanBeLaunched)
                    {
                        item.Start();
                        cptStarted++;
                    }
                }
            }

            // Update items
            for (int i = 0; i < mItemList.Count; i++)
            {
                // Items already marked deletable are skipped so their Process is not run again
                // after they finish.
                if (!mItemList[i].mCanBeDeleted)
                    mItemList[i].Process();
            }

            // Remove final item
            for (int i = mItemList.Count - 1; i >= 0; i--)
            {
                // Walks backwards so RemoveAt does not shift indexes still to be visited.
                if (mItemList[i].mCanBeDeleted)
                    mItemList.RemoveAt(i);
            }
        }
        // ===============================================================================
        static public cFileDownload FileDownloadByMemory(string url, string pathname, bool reprise, System.Action<eRequestResult, string> cbResult, System.Action<float,float> cbEachFrame)
        {
            // Creates the host on first use, so callers need not place the component in a scene.
            InitIfNecessary();


            Debug.LogWarning("FileDownload: " + url);

            // The item is only queued here; it starts in a later Process call once a slot is free,
            // and the returned object is the caller's handle to it.
            cFileDownload newitem = new cFileDownload(url, pathname, cFileDownload.eMode.InMemory, reprise, cbResult, cbEachFrame);
            mItemList.Add(newitem);

            return newitem;
        }

        // ===============================================================================
        static public cFileDownload FileDownloadByStream(string url, string pathname, bool reprise, System.Action<eRequestResult, string> cbResult, System.Action<float, float> cbEachFrame)
        {
            InitIfNecessary();

            Debug.LogWarning("FileDownload: " + url);

            try
            {
                // Makes sure the folder of pathname exists before the item is queued.
                string path = System.IO.Path.GetDirectoryName(pathname);
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }

                cFileDownload newitem = new cFileDownload(url, pathname, cFileDownload.eMode.DirectlyOnFile, reprise, cbResult, cbEachFrame);
                mItemList.Add(newitem);


                return newitem;
            }
            catch( System.Exception ex)
            {
                // Any exception here, such as from an invalid path, is logged and null is returned
                // with nothing queued and no callback invoked, so callers must check for null.
                Debug.LogError(ex.ToString());

                return null;
            }
        }

        // ===============================================================================
        static public RequestManagerUNet.cRequest FileUpload(string url, string pathname, System.Action<eRequestResult, string> cbResult, System.Action<float, float> cbEachFrame)
        {
            // Load file
            byte[] test = null;
            try
            {
                // The whole file is held in memory as the PUT body.
                test = System.IO.File.ReadAllBytes(pathname);
            }
            catch (System.Exception ex) { 
                Debug.LogError(ex.Message);
                // A read failure is reported through cbResult synchronously, before any request
                // exists, and null is returned.
                if (cbResult != null)
                    cbResult(eRequestResult.Error, "Error loading file.");
                return null;
            }

            // Upload
            var newRequest = RequestManagerUNet.PUT( url, test, null, (req) =>
               {
                   // Maps the lower-level result onto this namespace's eRequestResult; on Complete
                   // the response text is passed, or null when there is no request or handler.
                   switch (req.mResult)
                   {
                       case RequestManagerUNet.eRequestResult.Complete:
                           if (cbResult != null)
                               cbResult(eRequestResult.Complete, req.www?.downloadHandler?.text);
                           break;

                       case RequestManagerUNet.eRequestResult.Aborded:
                           if (cbResult != null)
                               cbResult(eRequestResult.Aborded, "Aborded");
                           break;

                       case RequestManagerUNet.eRequestResult.Error:
                           if (cbResult != null)
                               cbResult(eRequestResult.Error, "Error");
                           break;
                   }

                   Debug.Log(req.www?.downloadHandler.text + "\n\nFrom Url:\n" + req.mUrl);
               },(req) =>
               {
                   // The progress callback receives the upload fraction, or 0 while no web request
                   // exists yet.
                   if (req == null)
                       return;
                   if (cbEachFrame != null)
                       cbEachFrame((req.www != null?req.www.uploadProgress:0), (req.www != null ? req.www.uploadProgress : 0));
               }
               );

            // The returned request already belongs to RequestManagerUNet, unlike downloads, which
            // wait in mItemList.
            return newRequest;
        }
    }
}
