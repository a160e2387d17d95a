/*
 * Runs string-keyed main tasks, each made of named sub tasks whose callbacks are called once per
 * frame, and calls a completion callback once all of those sub tasks have ended. Callers use the
 * static methods in the order CreateMainTask, AddSubTask, StartMainTask. The first call lazily
 * creates a GameObject whose Update drives the static Process. Process walks the shared list of
 * cMainItem objects; each one calls its cSubItem entries and counts them down as they return
 * Terminate. Main tasks that have ended are dropped from both the dictionary and the list in the
 * same pass. ExecuteInSomeSeconds, ExecuteInSomeFrames and WaitTrue wrap this pattern as timers
 * with a single sub task.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Torbebex.Falcon.RUNTIME
{
    /// <summary>
    /// Task Manager to Call CallBack when finish
    /// </summary>
    public class AsynchronousTaskManager : MonoBehaviour
    {
        /// <summary>
        /// One main task: its sub tasks keyed by id, a counter of unfinished ones, and a callback
        /// that receives the main id when the task completes.
        /// </summary>
        public class cMainItem
        {
            public string id;
            public Dictionary<string, cSubItem> subTasks = new Dictionary<string, cSubItem>();
            public List<string> allSubTaskUsed = new List<string>();
            public Action<string> callback;
            public bool toDelete;
            /// <summary>
            /// Goes up by one per added sub task and down by one when a sub task ends through
            /// TerminateSubTask with decrement. Completion requires it to be zero.
            /// </summary>
            public int remainingToProcess;
            public eItemState state;
            /// <summary>
            /// Caps how many sub tasks that have not ended run per frame. It is 1 in consecutive
            /// mode, so only the first unfinished sub task in the dictionary's enumeration order
            /// runs until it ends.
            /// </summary>
            public int maxSubtaskSimultaneously = Int32.MaxValue;
            public bool processTaskConsecutively = false;


            public cMainItem(string _id, bool _processTaskConsecutively)
            {
                id = _id;
                remainingToProcess = 0;
                state = eItemState.NotStarted;
                callback = null;
                processTaskConsecutively = _processTaskConsecutively;
                if (processTaskConsecutively)
                    maxSubtaskSimultaneously = 1;
                else maxSubtaskSimultaneously = Int32.MaxValue;

            }

            /// <summary>
            /// The callback runs before the state changes, so inside it the task still reads as
            /// Processing. The item stays in the manager's list until the next static Process pass
            /// removes it.
            /// </summary>
            public void TerminateImmeditaly(bool callEndCallback = false)
            {
                if (callback != null && callEndCallback)
                    callback(id);
                state = eItemState.Terminate;

                ClearAllSubTask();
            }
            public void SetProcessTaskConsecutively(bool _processTaskConsecutively)
            {
                processTaskConsecutively = _processTaskConsecutively;
                if (processTaskConsecutively)
                    maxSubtaskSimultaneously = 1;
                else maxSubtaskSimultaneously = Int32.MaxValue;
            }

            /// <summary>
            /// A duplicate id is logged and ignored without touching the counter. A sub task added
            /// while the main task is processing is first run on the next frame, because Process
            /// iterates a snapshot.
            /// </summary>
            public void AddSubTask(string subId, Func<cSubItem, int, float, object, eSubTaskReturn> perFrameCb, object data)
            {
                if (subTasks.ContainsKey(subId))
                {
                    Debug.LogError("AsynchronousTaskManager AddSubTask subId already exist  !!! : " + subId);
                    return;
                }
                subTasks.Add(subId, new cSubItem(subId, perFrameCb, data));
                allSubTaskUsed.Add(subId);

                remainingToProcess += 1;
            }
            //Terminate by TasK itself, not possible to not callCallBack
            //Could be useful for manual killing
            public void TerminateSubTask(string subId, bool decrementProcessCounter = true)
            {
                if (!subTasks.ContainsKey(subId))
                {
                    Debug.LogError("AsynchronousTaskManager TerminateSubTask subId not exist  !!! : " + subId);
                    return;
                }
                if (decrementProcessCounter)
                {
                    remainingToProcess -= 1;
                    subTasks[subId].terminateState = cSubItem.eState.Terminate;
                }
                else
                {
                    subTasks[subId].terminateState = cSubItem.eState.ProcessingButNoCallCallbackEachFrame;

                }

            }
            //To kill if from the principal program
            public void AskToTerminateSubTask(string subId)
            {
                // This only flags the sub task. On the next Process it returns Terminate without
                // calling its callback and is counted down. Unknown ids and ids that have already
                // ended are ignored silently.
                if (!subTasks.ContainsKey(subId) || subTasks[subId].terminateState == cSubItem.eState.Terminate)
                {
                    return;
                }
                subTasks[subId].terminateState = cSubItem.eState.AskToTerminate;


            }
            /// <summary>
            /// Leaves remainingToProcess unchanged; the kill paths set it to zero themselves before
            /// terminating.
            /// </summary>
            public void ClearAllSubTask()
            {
                subTasks.Clear();
            }

            /// <summary>
            /// The task is processed from the next static Process pass onward. A main task left
            /// NotStarted is neither processed nor removed.
            /// </summary>
            public void Start(Action<string> _callback)
            {
                state = eItemState.Processing;
                callback = _callback;
            }





            public void Process()
            {
                if (state == eItemState.Processing)
                {
                    int subTaskProcessedCount = 0;

                    // Iterates a copy so that callbacks which add sub tasks, or kill the main task
                    // and clear the dictionary, do not invalidate the enumeration.
                    foreach (var item in new List<KeyValuePair<string, cSubItem>>(subTasks))
                    {
                        if (item.Value.terminateState == cSubItem.eState.Terminate)
                            continue;
                        // The count includes sub tasks whose callbacks are suppressed, so in
                        // consecutive mode such a sub task blocks the ones after it.
                        if (subTaskProcessedCount >= maxSubtaskSimultaneously)
                            break;
                        eSubTaskReturn ret = item.Value.Process();
                        // A sub task callback may have killed this main task; its sub tasks are
                        // already cleared, so nothing more is processed.
                        if (state != eItemState.Processing)
                            return;
                        switch (ret)
                        {
                            case eSubTaskReturn.Terminate:

                                TerminateSubTask(item.Key);
                                break;
                            case eSubTaskReturn.StopCallbackButNotTerminate:
                                TerminateSubTask(item.Key, false);
                                break;
                        }
                        subTaskProcessedCount += 1;
                    }


                    // Completion comes one frame after the last sub task ends, because the frame
                    // in which it returns Terminate still counts it. For example, with
                    // ExecuteInSomeFrames(3) the sub task ends on frame 3 and the callback fires
                    // on frame 4. A started task with no sub tasks completes on its first frame.
                    if (remainingToProcess == 0 && subTaskProcessedCount == 0)
                    {
                        if (callback != null)
                            callback(id);
                        state = eItemState.Terminate;
                    }

                }
            }

        }
        public enum eItemState
        {
            NotStarted,
            Processing,
            Terminate
        }
        /// <summary>
        /// Per-frame callback results: Terminate ends the sub task and counts it down.
        /// StopCallbackButNotTerminate keeps the sub task counted but stops calling its callback.
        /// </summary>
        public enum eSubTaskReturn
        {
            ContinuToExecute,
            Terminate,
            StopCallbackButNotTerminate,
        }
        public class cSubItem
        {
            public enum eState
            {
                Processing,
                ProcessingButNoCallCallbackEachFrame,
                Terminate,
                AskToTerminate
            };
            public string id;
            public eState terminateState;

            Func<cSubItem, int, float, object, eSubTaskReturn> perFrameCb;

            object data;
            /// <summary>
            /// Sum of Time.deltaTime over past frames; the callback sees the value from before the
            /// current frame's delta is added.
            /// </summary>
            public float elapsedTime = 0;
            public int frameCounter = 0;


            public cSubItem(string _id, Func<cSubItem, int, float, object, eSubTaskReturn> _perFrameCb, object _data)
            {
                terminateState = eState.Processing;
                id = _id;
                perFrameCb = _perFrameCb;
                data = _data;
                elapsedTime = 0;
                frameCounter = 0;
            }

            public eSubTaskReturn Process()
            {

                // Guard for a call on a sub task that has already ended. It logs and returns
                // ContinuToExecute, which the main loop's switch treats as no change.
                if (terminateState == eState.Terminate)
                {
                    Debug.LogError("Ca ne doit pas arriver...");
                    return eSubTaskReturn.ContinuToExecute;
                }
                if (terminateState == eState.AskToTerminate)
                {
                    return eSubTaskReturn.Terminate;
                }

                if (perFrameCb != null && terminateState != eState.ProcessingButNoCallCallbackEachFrame)
                {
                    // The counter goes up before the call and the time after it. The first call
                    // therefore sees frame 1 and 0 seconds, so ExecuteInSomeSeconds(0) ends on the
                    // first frame.
                    frameCounter += 1;
                    eSubTaskReturn retCallback = perFrameCb(this, frameCounter, elapsedTime, data);
                    // A callback that asks to terminate its own sub task overrides whatever it
                    // returned.
                    if (terminateState == eState.AskToTerminate)
                    {
                        return eSubTaskReturn.Terminate;
                    }

                    elapsedTime += Time.deltaTime;
                    return retCallback;
                }
                else
                {
                    // Reached when there is no callback or callbacks are suppressed. The sub task
                    // keeps ageing and stays counted, so it never ends on its own.
                    frameCounter += 1;
                    elapsedTime += Time.deltaTime;
                    return eSubTaskReturn.ContinuToExecute;
                }
            }

        }

        #region OBJECT/INIT

        public static GameObject mObj = null;
        /// <summary>
        /// mTaskDic and mTaskList hold the same static items: the dictionary serves id lookup and
        /// the list serves per-frame processing. Both are updated together on creation and removal.
        /// </summary>
        public static Dictionary<string, cMainItem> mTaskDic = new Dictionary<string, cMainItem>();
        public static List<cMainItem> mTaskList = new List<cMainItem>();
        static bool mActivLogs = false;
        #endregion
        /// <summary>
        /// Number of main tasks at the start of the latest Process pass, written onto the
        /// component.
        /// </summary>
        public int currentRunningTask;
        void Start()
        {
            Debug.Log("Start AsynchronousTaskManager");
        }

       
        void Update()
        {

            Process();
        }

        #region PUBLIC STATIC ACCESS
        public static void ActivLogs(bool activ)
        {
            mActivLogs = activ;
        }
        public static void InitIfNecessary()
        {
            // Unity's overloaded equality also treats a destroyed manager object as null, so it
            // gets recreated.
            if (mObj == null)
            {
                mObj = new GameObject("AsynchronousTaskManager");
                mObj.AddComponent<AsynchronousTaskManager>();
            }

        }
        public static bool MainTaskExist(string mainId)
        {

            if (mainId == null) return false;
            return mTaskDic.ContainsKey(mainId);
        }

        /// <summary>
        /// A null id is ignored. An id that exists and is processing is rejected with an error. An
        /// id that exists but is NotStarted is left unchanged, including its consecutive setting.
        /// </summary>
        public static void CreateMainTask(string mainId, bool processTaskConsecutively = false)
        {
            if (mainId == null)
                return;

            InitIfNecessary();

            //Reset It if already exist and has terminate
            if (mTaskDic.ContainsKey(mainId))
            {
                //Reset it if exist
                if (mActivLogs)
                    Debug.Log("AsynchronousTaskManager CreateMainTask that already exist : " + mainId);

                // A task that was killed but not yet removed by Process still sits here with state
                // Terminate. This branch revives that same object instead of adding a duplicate.
                if (mTaskDic[mainId].state == eItemState.Terminate)
                {
                    mTaskDic[mainId].ClearAllSubTask();
                    mTaskDic[mainId].SetProcessTaskConsecutively(processTaskConsecutively);
                    mTaskDic[mainId].state = eItemState.NotStarted;

                }
                else
                {
                    if (mTaskDic[mainId].state == eItemState.Processing)
                    {
                        Debug.LogError("AsynchronousTaskManager CreateMainTask Id already Exist and Processing !!! : " + mainId + "   --> Ignored");
                        return;
                    }

                }
            }
            else
            {
                //Create new
                if (mActivLogs)
                    Debug.Log("AsynchronousTaskManager CreateMainTask : " + mainId);
                cMainItem item = new cMainItem(mainId, processTaskConsecutively);
                mTaskDic.Add(mainId, item);
                mTaskList.Add(item);
            }
        }
        /// <summary>
        /// The main task must already exist. cb receives the main id once, when all sub tasks have
        /// ended.
        /// </summary>
        public static void StartMainTask(string mainId, Action<string> cb)
        {
            if (mainId == null)
                return;

            InitIfNecessary();
            if (!mTaskDic.ContainsKey(mainId))
            {
                Debug.LogError("AsynchronousTaskManager StartMainTask mainId not exist  !!! : " + mainId);
                return;
            }
            if (mActivLogs)
                Debug.Log("AsynchronousTaskManager StartMainTask : " + mainId);
            mTaskDic[mainId].Start(cb);
        }
        /// <summary>
        /// Zeroes the counter and ends the task at once; the manager drops it on its next Process
        /// pass. The callback fires only when callEndCallback is true.
        /// </summary>
        public static void KillMainTask(string mainId, bool callEndCallback = false)
        {
            if (mainId == null)
                return;

            if (mTaskDic.ContainsKey(mainId))
            {

                if (mActivLogs)
                    Debug.Log("KilltMainTask : " + mainId);
                mTaskDic[mainId].allSubTaskUsed.Clear();
                mTaskDic[mainId].remainingToProcess = 0;
                mTaskDic[mainId].TerminateImmeditaly(callEndCallback);
            }
        }
        public static void KillAllTask(bool callEndCallback = false)
        {
            // Iterates backwards; callbacks that create tasks append them after index i, which
            // this pass does not reach.
            for (int i = mTaskList.Count - 1; i >= 0; i--)
            {
                mTaskList[i].allSubTaskUsed.Clear();
                mTaskList[i].remainingToProcess = 0;
                mTaskList[i].TerminateImmeditaly(callEndCallback);
            }

        }
        public static void AddSubTask(string mainId, string subId, Func<cSubItem, int, float, object, eSubTaskReturn> perFrameCb, object data = null)
        {
            InitIfNecessary();

            // mainId must not be null, because Dictionary.ContainsKey throws ArgumentNullException
            // for a null key.
            if (!mTaskDic.ContainsKey(mainId))
            {
                Debug.LogError("AsynchronousTaskManager AddSubTask mainId not exist  !!! : " + mainId);
                return;
            }
            mTaskDic[mainId].AddSubTask(subId, perFrameCb, data);
        }

        /// <summary>
        /// Ends a sub task from outside and counts it down, with no per-frame call.
        /// </summary>
        private static void TerminateSubTask(string mainId, string subId)
        {
            if (mainId == null)
                return;
            if (subId == null)
                return;

            InitIfNecessary();

            if (!mTaskDic.ContainsKey(mainId))
            {
                Debug.LogError("AsynchronousTaskManager TerminateSubTask mainId not exist  !!! : " + mainId);
                return;
            }
            mTaskDic[mainId].TerminateSubTask(subId);



        }
        public static void AskToTerminateSubTask(string mainId, string subId)
        {
            if (mainId == null)
                return;
            if (subId == null)
                return;

            InitIfNecessary();

            if (!mTaskDic.ContainsKey(mainId))
            {
                // A missing main id only warns here, since the task may already have completed and
                // been removed.
                Debug.LogWarning("AsynchronousTaskManager AskToTerminateSubTask mainId not exist  !!! : " + mainId);
                return;
            }
            mTaskDic[mainId].AskToTerminateSubTask(subId);



        }

        private static void Process()
        {
            mObj.GetComponent<AsynchronousTaskManager>().currentRunningTask = mTaskList.Count;
            // Walking backwards keeps RemoveAt(i) from shifting entries that have not been visited
            // yet. Tasks created by callbacks are appended past i and wait for the next frame.
            for (int i = mTaskList.Count - 1; i >= 0; i--)
            {
                mTaskList[i].Process();
                if (mTaskList[i].state == eItemState.Terminate)
                {
                    if (mActivLogs)
                        Debug.Log("Automatic TASK Remove: " + mTaskList[i].id);
                    mTaskDic.Remove(mTaskList[i].id);
                    mTaskList.RemoveAt(i);

                }
            }
        }

        #region SPECIFIC TASK

        public static string WaitSomeSeconds(float secondsToWaitBeforeExecute, System.Action<System.Object> fct, System.Object data, Action<float, int, System.Object> fctEachFrame = null)
        {
            return ExecuteInSomeSeconds(secondsToWaitBeforeExecute, fct, data, fctEachFrame);
        }
        /// <summary>
        /// Returns the task id so the caller can cancel with KillMainTask. fctEachFrame receives
        /// elapsed seconds, frame count and null, because the sub task's data is null.
        /// </summary>
        public static string ExecuteInSomeSeconds(float secondsToWaitBeforeExecute, System.Action<System.Object> fct, System.Object data = null, Action<float, int, System.Object> fctEachFrame = null)
        {
            // A Guid suffix keeps concurrent timers from colliding on one id.
            string taskID = "ExecuteInSomeSeconds_" + System.Guid.NewGuid().ToString();
            AsynchronousTaskManager.CreateMainTask(taskID);
            AsynchronousTaskManager.AddSubTask(taskID,
            "Task1",
            (subTask, frameCount, elapsedTime, datas) =>
            {
                if (fctEachFrame != null) fctEachFrame(elapsedTime, frameCount, datas);

                if (elapsedTime >= secondsToWaitBeforeExecute)
                    return AsynchronousTaskManager.eSubTaskReturn.Terminate;
                else return AsynchronousTaskManager.eSubTaskReturn.ContinuToExecute;
            },
            null);



            // fct receives the data captured here and runs one frame after the sub task ends.
            AsynchronousTaskManager.StartMainTask(taskID, (taskid) =>
            {
                fct(data);
                return;
            });
            return taskID;
        }
        public static string WaitSomeFrames(int framesToWaitBeforeExecute, System.Action<System.Object> fct, System.Object data, System.Action<float, int, System.Object> fctEachFrame = null)
        {
            return ExecuteInSomeFrames(framesToWaitBeforeExecute, fct, data, fctEachFrame);
        }

        public static string ExecuteInSomeFrames(int framesToWaitBeforeExecute, System.Action<System.Object> fct, System.Object data, System.Action<float, int, System.Object> fctEachFrame = null)
        {
            string taskID = "ExecuteInSomeFrames_" + System.Guid.NewGuid().ToString();

            AsynchronousTaskManager.CreateMainTask(taskID);
            AsynchronousTaskManager.AddSubTask(taskID,
            "Task1",
            (subTask, frameCount, elapsedTime, datas) =>
            {
                if (fctEachFrame != null) fctEachFrame(elapsedTime, frameCount, datas);
                // framesToWaitBeforeExecute of 0 or 1 ends on the first frame, since the first
                // call already sees frame 1.
                if (frameCount >= framesToWaitBeforeExecute)
                    return AsynchronousTaskManager.eSubTaskReturn.Terminate;
                else return AsynchronousTaskManager.eSubTaskReturn.ContinuToExecute;
            },
            null);

            AsynchronousTaskManager.StartMainTask(taskID, (taskid) =>
            {
                fct(data);
                return;
            });
            return taskID;
        }

        /// <summary>
        /// Usefull to wait True from animation... or anything
        /// </summary>
        /// <param name="maxDuration">0 or less: forever</param>
        /// <param name="getValue"></param>
        /// <param name="cbEnd"></param>
        /// <param name="fctEachFrame"></param>
        /// <returns></returns>
        public static string WaitTrue(float maxDuration, System.Func<bool> getValue, Action<bool> cbEnd, Action<float, int, System.Object> fctEachFrame = null)
        {
            string taskID = "WaitTrueTask_" + System.Guid.NewGuid().ToString();

            AsynchronousTaskManager.CreateMainTask(taskID);

            // The timeout is measured with Time.time from this call, not from the sub task's
            // elapsedTime, so time before the first frame counts too.
            float startTime = Time.time;
            bool res = true;
            AsynchronousTaskManager.AddSubTask(taskID,
            "MySubTask1",
            (subTask, frameCount, elapsedTime, datas) =>
            {
                if (fctEachFrame != null) fctEachFrame(elapsedTime, frameCount, datas);
                // The value is checked before the timeout, so a true result in the last frame
                // still reports success.
                if (getValue.Invoke())
                {
                    res = true;
                    return eSubTaskReturn.Terminate;
                }
                float _realTime = Time.time - startTime;
                // maxDuration of 0 or less disables the timeout; the task then runs until getValue
                // returns true or the task is killed.
                if (maxDuration <= 0 || _realTime < maxDuration)
                {
                    return eSubTaskReturn.ContinuToExecute;
                }
                else
                {
                    // res is captured by both closures; cbEnd receives false only when the timeout
                    // ended the wait.
                    res = false;
                    return eSubTaskReturn.Terminate;
                }
            },
            null);



            AsynchronousTaskManager.StartMainTask(taskID, (taskid) =>
            {
                if (cbEnd != null) cbEnd(res);
                return;
            });

            return taskID;
        }




        #endregion



        #endregion
    }
}
