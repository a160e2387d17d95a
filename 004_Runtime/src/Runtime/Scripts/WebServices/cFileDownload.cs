/*
 * Downloads one URL to a file and can resume from bytes already saved. In memory mode it holds the
 * body and writes the file at the end; in the other mode it hands the path to the request. A state
 * machine drives it: Start() enters Start, and each OnEnterState either launches a
 * RequestManagerUNet request or chains straight to the next state through SetState. Request
 * callbacks then move it to End or Error and report to mCallbackResult, while their per-frame
 * callbacks feed mCallbackEachFrame. Entering End or Error sets mCanBeDeleted.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using File = System.IO.File;

namespace Torbebex.Falcon.RUNTIME.WebServices
{
    /// <summary>
    /// Nothing runs until Start is called; the constructor only records settings and measures any
    /// existing file.
    /// </summary>
    public class cFileDownload
    {
        /// <summary>
        /// InMemory receives the bytes as an array and writes the file itself; DirectlyOnFile
        /// passes mPathname to the request instead of receiving an array.
        /// </summary>
        public enum eMode
        {
            InMemory,
            DirectlyOnFile
        };

        /// <summary>
        /// Start picks the route; GetFileSize is used only when resuming an existing file; the Part
        /// states request the remaining byte range; End and Error both set mCanBeDeleted.
        /// </summary>
        public enum eState
        {
            Nothing,
            Start,
            GetFileSize,
            DownloadFileInMemory,
            DownloadPartFileInMemory,
            DownloadFileByStream,
            DownloadPartFileByStream,
            End,
            Error
        };

        /// <summary>
        /// Change only through SetState so the exit and enter hooks run.
        /// </summary>
        eState mState = eState.Nothing;
        eMode mMode = eMode.InMemory;
        /// <summary>
        /// Reset to zero on every state change.
        /// </summary>
        float mElapsedTime = 0;

        /// <summary>
        /// Remote size from the GetFileSize request; the end of the range for partial downloads.
        /// </summary>
        public ulong mFileSize = 0;
        /// <summary>
        /// File length on disk when DownloadPartFileByStream began; the start of its requested
        /// range.
        /// </summary>
        public ulong mDestinationFileSizeBeforeDownloadPartFileByStream = 0;
        /// <summary>
        /// Bytes held for the file so far, including resumed content; updated by per-frame
        /// callbacks and set again on completion.
        /// </summary>
        public ulong mTotalBytesRead = 0; // Pour DownloadFileByStream
        /// <summary>
        /// Whether the server reported range support, which a resume needs.
        /// </summary>
        public bool mAcceptRange = false;
        public string mUrl = "";
        public System.Action<eRequestResult, string> mCallbackResult = null; // success :string = "". Error :string=message
        /// <summary>
        /// Per frame: first the running request's own progress, then whole-file progress; the two
        /// are equal for full downloads.
        /// </summary>
        public System.Action<float, float> mCallbackEachFrame = null;

        string mPathname;
        /// <summary>
        /// Resume flag: keep an existing file and fetch only its missing tail instead of deleting
        /// it.
        /// </summary>
        bool mReprise = false;
        string mError = "";
        /// <summary>
        /// During an InMemory resume, holds the bytes already in the file; the received part is
        /// appended to them.
        /// </summary>
        byte[] mBuffer = null;

        RequestManagerUNet.cRequest mDownloadRequest = null;
        RequestManagerUNet.cRequest mGetFileSizeRequest = null;

        /// <summary>
        /// Outcome passed to mCallbackResult; set to Running on entering Start.
        /// </summary>
        eRequestResult mResult = eRequestResult.NotStarted;

        public bool mCanBeDeleted = false; // Vrai lorsque l'objet est innutile, et peut être détruit sans mettre en danger le process global


        /// <summary>
        /// Stores settings only. When resuming over an existing file, its length seeds
        /// mTotalBytesRead; a failure there is only logged.
        /// </summary>
        public cFileDownload(string url, string pathname, eMode mode, bool reprise, System.Action<eRequestResult, string> callbackResult, System.Action<float, float> callbackEachFrame)
        {
            mCanBeDeleted = false;

            mUrl = url;
            mPathname = pathname;
            mMode = mode;
            mReprise = reprise;
            mCallbackResult = callbackResult;
            mCallbackEachFrame = callbackEachFrame;

            mResult = eRequestResult.NotStarted;

            mTotalBytesRead = 0;

            if (File.Exists(mPathname) && mReprise)
            {
                try
                {
                    FileInfo fi = new FileInfo(mPathname);
                    mTotalBytesRead = (ulong)fi.Length;
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }
            }

            SetState(eState.Nothing);
        }

        public void Process()
        {
        }

        /// <summary>
        /// Entering Start chains at once into the first real state, so when this returns a request
        /// has been launched or Error has been entered.
        /// </summary>
        public void Start()
        {
            Debug.Log("cFileDownload START");
            SetState(eState.Start);
        }

        /// <summary>
        /// Cancels whichever request the current state owns, then enters End. It neither changes
        /// mResult nor calls mCallbackResult. From Nothing or Start it just enters End; from End it
        /// only triggers SetState's same-state warning.
        /// </summary>
        public void Stop()
        {
            Debug.Log("cFileDownload STOP");
            switch (mState)
            {
                case eState.GetFileSize:
                    {
                        if (mGetFileSizeRequest != null)
                        {
                            mGetFileSizeRequest.Stop();
                        }
                    }
                    break;

                case eState.DownloadFileInMemory:
                case eState.DownloadPartFileInMemory:
                case eState.DownloadFileByStream:
                case eState.DownloadPartFileByStream:
                    {
                        mDownloadRequest?.Stop();
                    }
                    break;
            }

            SetState(eState.End);
        }

        /// <summary>
        /// True in every state but Nothing, End and Error included, so it does not mean the
        /// download is still running.
        /// </summary>
        public bool IsStarted()
        {
            return (mState != eState.Nothing);
        }

        public float GetGlobalProgression()
        {
            return 0;
        }

        public float GetCurrentPartProgression()
        {
            return 0;
        }

        /// <summary>
        /// Writes what has been received so far to mPathname in the two in-memory states. In the
        /// stream states the bytes are already on disk, and in the other states nothing happens.
        /// </summary>
        public void SaveImmeditaly()
        {
            Debug.LogWarning("SaveImmeditaly " + mPathname);

            eState state = GetState();
            switch (state)
            {
                case cFileDownload.eState.DownloadFileInMemory:
                    // Overwrites the file with every byte the handler holds so far.
                    if (mDownloadRequest != null &&
                        mDownloadRequest.www != null &&
                        mDownloadRequest.www.downloadHandler != null &&
                        mDownloadRequest.www.downloadHandler.data != null)
                    {
                        try
                        {
                            File.WriteAllBytes(mPathname, mDownloadRequest.www.downloadHandler.data);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e.Message);
                            return;
                        }
                    }
                    break;

                case cFileDownload.eState.DownloadPartFileInMemory:
                    if (mDownloadRequest != null &&
                       mDownloadRequest.www != null &&
                       mDownloadRequest.www.downloadHandler != null &&
                       mDownloadRequest.www.downloadHandler.data != null)
                    {
                        mBuffer = null;
                        try
                        {
                            // The saved prefix is read back from disk into mBuffer before joining.
                            mBuffer = File.ReadAllBytes(mPathname);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e.Message);
                        }

                        if (mBuffer != null)
                        {
                            // New file = bytes already on disk followed by the downloadedBytes
                            // received for the missing part. Example: 400 bytes on disk and 250
                            // received give a 650-byte file.
                            byte[] buff = new byte[mBuffer.Length + (long)mDownloadRequest.www.downloadedBytes];
                            Array.Copy(mBuffer, buff, mBuffer.Length);
                            Array.Copy(mDownloadRequest.www.downloadHandler.data, 0, buff, mBuffer.Length, (int)mDownloadRequest.www.downloadedBytes);
                            File.WriteAllBytes(mPathname, buff);
                        }
                        else
                        {
                            // The existing file could not be read, so only the received bytes are
                            // written, replacing it.
                            try
                            {
                                File.WriteAllBytes(mPathname, mDownloadRequest.www.downloadHandler.data);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError(e.Message);
                                return;
                            }

                        }
                    }
                    break;

                case cFileDownload.eState.DownloadFileByStream:
                case cFileDownload.eState.DownloadPartFileByStream:
                    // Rien à faire, On a directement écrit dans le fichier
                    break;
            }
        }

        /// <summary>
        /// Runs OnExitState for the old state, stores the new one, then runs OnEnterState. Entry
        /// code often calls SetState again, so transitions nest: Start → DownloadFileInMemory runs
        /// inside the Start entry, and mElapsedTime is reset as each nested call returns. Asking
        /// for the current state logs a warning and skips both hooks.
        /// </summary>
        public void SetState(eState st)
        {
            if (mState == st)
            {
                Debug.LogWarning("cFileDownload SetState avec meme state: " + st.ToString());
                return;
            }

            Debug.Log("cFileDownload SetState : " + st.ToString());

            eState exitedState = mState;
            OnExitState(exitedState);

            // Stored before OnEnterState so that a nested SetState made from the entry code
            // compares against and exits the right state.
            mState = st;
            OnEnterState(mState);

            mElapsedTime = 0.0f;
        }

        /// <summary>
        /// Every case is empty, so leaving a state has no side effect; cleanup on leaving a state
        /// would go here.
        /// </summary>
        public void OnExitState(eState exitedState)
        {
            switch (exitedState)
            {
                case eState.Nothing:
                    break;

                case eState.Start:
                    break;

                case eState.GetFileSize:
                    break;

                case eState.DownloadFileInMemory:
                    break;

                case eState.DownloadPartFileInMemory:
                    break;

                case eState.DownloadFileByStream:
                    break;

                case eState.DownloadPartFileByStream:
                    break;

                case eState.End:
                    break;

                case eState.Error:
                    break;
            }
        }

        /// <summary>
        /// Launches each state's work. Failure paths set mError, enter Error, then set mResult and
        /// call mCallbackResult, in that order; success paths enter End before reporting. During
        /// the callback, GetState() therefore already returns the final state.
        /// </summary>
        public void OnEnterState(eState enteredState)
        {
            Debug.Log("cFileDownload.OnEnterState : " + enteredState.ToString());

            switch (enteredState)
            {
                case eState.Nothing:
                    break;

                case eState.Start:
                    {
                        // Marks the outcome as in progress before any branch replaces it.
                        mResult = eRequestResult.Running;

                        if (File.Exists(mPathname))
                        {
                            Debug.Log("cFileDownload : " + mPathname + "  exists");

                            // Without resume an existing file is deleted so the full download
                            // starts from an empty path; a failed delete ends in Error.
                            if (!mReprise)
                            {
                                try
                                {
                                    Debug.LogWarning("### delete 1");
                                    File.Delete(mPathname);
                                }
                                catch (Exception e)
                                {
                                    mError = e.Message.ToString();
                                    SetState(eState.Error);
                                    mResult = eRequestResult.Error;
                                    if (mCallbackResult != null)
                                    {
                                        mCallbackResult(mResult, mError);
                                    }
                                    return;
                                }

                                mTotalBytesRead = 0;

                                switch (mMode)
                                {
                                    case eMode.InMemory:
                                        SetState(eState.DownloadFileInMemory);
                                        break;

                                    case eMode.DirectlyOnFile:
                                        SetState(eState.DownloadFileByStream);
                                        break;
                                }
                            }
                            else // Mode reprise
                            {
                                // Resume: measure what is already saved. InMemory loads the whole
                                // file into mBuffer so the missing part can be appended in memory;
                                // DirectlyOnFile only needs the length.
                                try
                                {
                                    switch (mMode)
                                    {
                                        case eMode.InMemory:
                                            mBuffer = File.ReadAllBytes(mPathname);
                                            mTotalBytesRead = (ulong)mBuffer.Length;
                                            break;

                                        case eMode.DirectlyOnFile:
                                            FileInfo fi = new FileInfo(mPathname);
                                            mTotalBytesRead = (ulong)fi.Length;
                                            break;
                                    }

                                }
                                catch (Exception e)
                                {
                                    mError = e.Message.ToString();
                                    SetState(eState.Error);
                                    mResult = eRequestResult.Error;
                                    if (mCallbackResult != null)
                                    {
                                        mCallbackResult(mResult, mError);
                                    }
                                    return;
                                }
                                // The remote size decides whether anything is missing.
                                SetState(eState.GetFileSize);
                            }
                        }
                        else // PAth not exist
                        {
                            // No file yet: a full download in either mode, with or without resume.
                            switch (mMode)
                            {
                                case eMode.InMemory:
                                    SetState(eState.DownloadFileInMemory);
                                    break;

                                case eMode.DirectlyOnFile:
                                    SetState(eState.DownloadFileByStream);
                                    break;
                            }
                        }
                    }
                    break;

                case eState.GetFileSize:
                    // The callback picks the next state. Example: remote 1000 bytes, 400 saved and
                    // range support give a partial download of bytes 400–999; remote 1000 with
                    // 1000 saved gives End and Complete with no further request.
                    mGetFileSizeRequest = RequestManagerUNet.GetFileSize_BasedGetinsteadHead(mUrl, (bool res, ulong size, bool acceptRange) =>
                    {
                        mFileSize = size;
                        mAcceptRange = acceptRange;

                        // Go on if the size request failed or the remote file is larger than what
                        // is saved; a successful request with a remote size no larger than the
                        // saved bytes counts as already complete.
                        if (!res || mFileSize > mTotalBytesRead)
                        {
                            // A resume needs both a successful size request and range support;
                            // anything else ends in Error.
                            if (res && acceptRange)
                            {
                                switch (mMode)
                                {
                                    case eMode.InMemory:
                                        SetState(eState.DownloadPartFileInMemory);
                                        break;

                                    case eMode.DirectlyOnFile:
                                        SetState(eState.DownloadPartFileByStream);
                                        break;
                                }
                            }
                            else
                            {
                                // The message is chosen by acceptRange alone.
                                mError = (acceptRange == false) ? "HTTP Server not Accept Range on file" : "GetFileSize Error";
                                SetState(eState.Error);
                                mResult = eRequestResult.Error;
                                if (mCallbackResult != null)
                                {
                                    mCallbackResult(mResult, mError);
                                }
                            }
                        }
                        else
                        {
                            Debug.Log("cFileDownload : le fichier est copmplet. remoteFileSize=" + mFileSize.ToString() +
                                                                         "    In file buffer=" + mBuffer?.Length);
                            SetState(eState.End);
                            mResult = eRequestResult.Complete;
                            if (mCallbackResult != null)
                            {
                                mCallbackResult(mResult, "");
                            }
                        }
                    });
                    break;

                case eState.DownloadFileInMemory:
                    {
                        // Full download into memory. The result callback creates the parent
                        // directory if needed, writes the bytes unless none came, then enters End.
                        mDownloadRequest = RequestManagerUNet.DownloadFile(
                        mUrl,
                        (RequestManagerUNet.eRequestResult res, byte[] buff, string err) =>
                        {
                            // Any result other than Error, an abort included, takes this branch:
                            // the bytes are saved and mResult is mapped from res.
                            if (res != RequestManagerUNet.eRequestResult.Error)
                            {
                                try
                                {
                                    string parentDir = Path.GetDirectoryName(mPathname);
                                    if (!Directory.Exists(parentDir)) // Créer le répertoire s'il n'existe pas
                                        Directory.CreateDirectory(parentDir);

                                    // Failures from the directory checks and the write land in the
                                    // same catch and end in Error.
                                    if (buff != null)
                                        File.WriteAllBytes(mPathname, buff);
                                }
                                catch (Exception e)
                                {
                                    mError = e.Message.ToString();
                                    SetState(eState.Error);
                                    mResult = eRequestResult.Error;
                                    if (mCallbackResult != null)
                                    {
                                        mCallbackResult(mResult, mError);
                                    }
                                    return;
                                }
                                // With no buffer the count becomes 0 even though the state is End.
                                mTotalBytesRead = (buff != null) ? (ulong)buff.Length : 0;
                                SetState(eState.End);
                                // Complete by default, then replaced by the request's own Complete
                                // or Aborded; any other non-Error value stays Complete.
                                mResult = eRequestResult.Complete;
                                if (res == RequestManagerUNet.eRequestResult.Complete) mResult = eRequestResult.Complete;
                                if (res == RequestManagerUNet.eRequestResult.Aborded) mResult = eRequestResult.Aborded;
                                if (mCallbackResult != null) mCallbackResult(mResult, "");
                            }
                            else // Error received
                            {
                                mError = err;
                                SetState(eState.Error);
                                mResult = eRequestResult.Error;
                                if (mCallbackResult != null)
                                {
                                    mCallbackResult(mResult, mError);
                                }
                            }
                        },
                        (RequestManagerUNet.cRequest r) =>
                        {
                            // This request covers the whole file, so its own progress is also the
                            // whole-file progress and both callback values match.
                            mTotalBytesRead = r.www.downloadedBytes;
                            if (mCallbackEachFrame != null) mCallbackEachFrame(r.www.downloadProgress, r.www.downloadProgress);
                        }
                        );
                    }
                    break;

                case eState.DownloadPartFileInMemory:
                    {
                        // Requests the missing tail from mBuffer.Length to mFileSize. This state
                        // is reached only from GetFileSize when mFileSize > mTotalBytesRead, and
                        // mTotalBytesRead was set from mBuffer.Length, so length is positive.
                        ulong start = (ulong)mBuffer.Length;
                        ulong length = mFileSize - start;

                        mDownloadRequest = RequestManagerUNet.DownloadPartFile(
                        mUrl, start, length,
                        (RequestManagerUNet.eRequestResult res, byte[] buff, string err) =>
                        {
                            if (res != RequestManagerUNet.eRequestResult.Error)
                            {
                                // On success the saved prefix and the received part are joined and
                                // the whole file is rewritten. Example: 400 saved and 600 received
                                // give a 1000-byte file and mTotalBytesRead of 1000.
                                byte[] buffTotal = new byte[mBuffer.Length + buff.Length];
                                Array.Copy(mBuffer, buffTotal, mBuffer.Length);
                                Array.Copy(buff, 0, buffTotal, mBuffer.Length, buff.Length);
                                mTotalBytesRead = (ulong)buffTotal.Length;

                                try
                                {
                                    File.WriteAllBytes(mPathname, buffTotal);
                                }
                                catch (Exception e)
                                {
                                    mError = e.Message.ToString();
                                    SetState(eState.Error);
                                    mResult = eRequestResult.Error;
                                    if (mCallbackResult != null)
                                    {
                                        mCallbackResult(mResult, mError);
                                    }
                                    return;
                                }
                                SetState(eState.End);
                                mResult = eRequestResult.Complete;
                                if (res == RequestManagerUNet.eRequestResult.Complete) mResult = eRequestResult.Complete;
                                if (res == RequestManagerUNet.eRequestResult.Aborded) mResult = eRequestResult.Aborded;
                                if (mCallbackResult != null) mCallbackResult(mResult, "");
                            }
                            else // Error received
                            {
                                mError = err;
                                SetState(eState.Error);
                                mResult = eRequestResult.Error;
                                if (mCallbackResult != null)
                                {
                                    mCallbackResult(mResult, mError);
                                }
                            }
                        },
                        (RequestManagerUNet.cRequest r) =>
                        {
                            mTotalBytesRead = (ulong)mBuffer.Length + r.www.downloadedBytes;

                            // Whole-file progress: start 400, 300 received and size 1000 give 0.7,
                            // while downloadProgress covers only the part.
                            float prog = (float)((float)(start + r.www.downloadedBytes) / (float)mFileSize);
                            if (mCallbackEachFrame != null) mCallbackEachFrame(r.www.downloadProgress, prog);
                        }
                        );
                    }
                    break;

                case eState.DownloadFileByStream:
                    {
                        // Full download with the path given to the request; on success only the
                        // state and the result change, because no bytes pass through this class.
                        mDownloadRequest = RequestManagerUNet.DownloadFile(
                        mUrl, mPathname,
                        (RequestManagerUNet.eRequestResult res, string err) =>
                        {
                            if (res != RequestManagerUNet.eRequestResult.Error)
                            {
                                SetState(eState.End);
                                mResult = eRequestResult.Complete;
                                if (res == RequestManagerUNet.eRequestResult.Complete) mResult = eRequestResult.Complete;
                                if (res == RequestManagerUNet.eRequestResult.Aborded) mResult = eRequestResult.Aborded;
                                if (mCallbackResult != null) mCallbackResult(mResult, "");
                            }
                            else // Error received
                            {
                                mError = err;
                                SetState(eState.Error);
                                mResult = eRequestResult.Error;
                                if (mCallbackResult != null)
                                {
                                    mCallbackResult(mResult, mError);
                                }
                            }

                        },
                        (r) =>
                        {
                            // Counts only this request's bytes, since the file was empty or absent
                            // when it began.
                            mTotalBytesRead = r.www.downloadedBytes;
                            if (mCallbackEachFrame != null) mCallbackEachFrame(r.www.downloadProgress, r.www.downloadProgress);
                        }
                        );
                    }
                    break;

                case eState.DownloadPartFileByStream:
                    {
                        try
                        {
                            // The start offset is the file's current length on disk rather than
                            // mTotalBytesRead, so the requested range begins where the file
                            // actually ends.
                            FileInfo fi = new FileInfo(mPathname);
                            mDestinationFileSizeBeforeDownloadPartFileByStream = (ulong)fi.Length;
                        }
                        catch (Exception e)
                        {
                            mError = e.Message.ToString();
                            SetState(eState.Error);
                            mResult = eRequestResult.Error;

                            if (mCallbackResult != null)
                            {
                                mCallbackResult(mResult, mError);
                            }
                            return;
                        }

                        ulong start = mDestinationFileSizeBeforeDownloadPartFileByStream;
                        // Remaining bytes, for example 1000 − 400 = 600.
                        ulong length = mFileSize - start;

                        mDownloadRequest = RequestManagerUNet.DownloadPartFile(
                        mUrl, mPathname, start, length,
                        (RequestManagerUNet.eRequestResult res, string err) =>
                        {
                            if (res != RequestManagerUNet.eRequestResult.Error)
                            {
                                try
                                {
                                    // On success, the file's new length on disk becomes the byte
                                    // count.
                                    FileInfo fi = new FileInfo(mPathname);
                                    mTotalBytesRead = (ulong)fi.Length;
                                }
                                catch (Exception e)
                                {
                                    mError = e.Message.ToString();
                                    SetState(eState.Error);
                                    mResult = eRequestResult.Error;
                                    if (mCallbackResult != null)
                                    {
                                        mCallbackResult(mResult, mError);
                                    }
                                    return;
                                }
                                SetState(eState.End);
                                mResult = eRequestResult.Complete;
                                if (res == RequestManagerUNet.eRequestResult.Complete) mResult = eRequestResult.Complete;
                                if (res == RequestManagerUNet.eRequestResult.Aborded) mResult = eRequestResult.Aborded;
                                if (mCallbackResult != null) mCallbackResult(mResult, "");
                            }
                            else // Error received
                            {
                                mError = err;
                                SetState(eState.Error);
                                mResult = eRequestResult.Error;
                                if (mCallbackResult != null)
                                {
                                    mCallbackResult(mResult, mError);
                                }
                            }
                        },
                        (r) =>
                        {
                            // Bytes so far = length on disk before the part began + bytes received
                            // for the part.
                            mTotalBytesRead = (ulong)mDestinationFileSizeBeforeDownloadPartFileByStream + r.www.downloadedBytes;

                            float prog = (float)((float)(start + r.www.downloadedBytes) / (float)mFileSize);
                            if (mCallbackEachFrame != null) mCallbackEachFrame(r.www.downloadProgress, prog);
                        }
                        );


                    }
                    break;

                case eState.End:
                    // Marks the object disposable and drops both request references.
                    mCanBeDeleted = true;
                    mDownloadRequest = null;
                    mGetFileSizeRequest = null;
                    break;

                case eState.Error:
                    // Error only marks the object disposable and leaves the request references in
                    // place.
                    mCanBeDeleted = true;
                    break;
            }
        }

        public eState GetState()
        {
            return mState;
        }
    }
}
