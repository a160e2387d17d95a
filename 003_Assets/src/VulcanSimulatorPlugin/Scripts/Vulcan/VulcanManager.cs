/*
 * Static gateway between the simulator's UI and the Vulcan platform. It builds the connector from
 * a valid licence, runs each request through it and keeps the answer in a static property that the
 * UI reads in its callback. Every request method invokes its callback synchronously before
 * returning, unless the request throws. Without a connector, the getters and LoginTrainee store
 * null. LoginSimulator or InitOfflineMode comes first, and a trainee must be logged before the
 * learning path calls. RunExercise must precede InitResultData, SendSimpleResult and UpdateResult,
 * which chain through ResultId.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Vulcan.Com;
using Vulcan.Config;
using Vulcan.License;
using Vulcan.Objects.Pedagogy;
using Vulcan.Objects.User;
using Vulcan.Utils;
using Logger = Vulcan.Utils.Logger;

namespace Vulcan
{
    /// <summary>
    /// The simulator's access to the Vulcan platform: the licence, the connector and the data the UI shows.
    /// Every callback is called once the request is over, whether it succeeded or not.
    /// </summary>
    public static class VulcanManager
    {
        public const string PRODUCT_TAG = "CUTVR";

        private static VulcanLicenseManager s_LicenseManager;
        private static IVulcanConnector s_Connector;

        public static bool CheckLicense => true;

        /// <summary>
        /// The licence manager, created on first use, once VulcanConfigManager has read the config.
        /// </summary>
        public static VulcanLicenseManager VulcanLicenseManager
        {
            get
            {
                // Created lazily on first access, with Constants.ApplicationDataPath set just
                // before the licence manager is built.
                if (s_LicenseManager == null)
                {
                    Constants.ApplicationDataPath = Application.dataPath;
                    s_LicenseManager = new VulcanLicenseManager();
                }
                return s_LicenseManager;
            }
        }

        /// <summary>
        /// A connector exists only after its initialize() returned without throwing.
        /// </summary>
        public static bool IsConnected => s_Connector != null;
        public static bool OfflineModeEnabled { get; private set; }
        public static Classes Classes { get; private set; }
        public static Users Users { get; private set; }
        public static User CheckedUser { get; private set; }
        public static User LoggedUser { get; set; }
        public static LearningPath LearningPath { get; private set; }
        public static LearningPathSummary LearningPathSummary { get; private set; }
        public static Exercise SelectedExercise { get; private set; }
        public static Exercise RunningExercise { get; set; }
        public static string ResultId { get; private set; }

        /// <summary>
        /// Logs the simulator in with its licence; without a valid licence there is no connection.
        /// </summary>
        public static void LoginSimulator(Action pCallback)
        {
            // Clearing first means a refused or failed login leaves IsConnected false instead of
            // keeping an older connection.
            s_Connector = null;
            if (VulcanLicenseManager.isLicenseValid())
            {
                Connect(VulcanLicenseManager.getLicense());
            }
            else
            {
                Logger.LogError("VulcanManager : no valid licence, no connection");
            }
            // The callback runs whatever the outcome; callers read IsConnected to learn it.
            pCallback?.Invoke();
        }

        /// <summary>
        /// Creates, initializes and keeps the connector of a licence.
        /// </summary>
        private static void Connect(VulcanLicense pLicense)
        {
            try
            {
                // The connector is kept only once initialize() succeeds; if it throws, s_Connector
                // stays null and OfflineModeEnabled is unchanged.
                IVulcanConnector lConnector = new Vulcan.Com.VulcanConnector(pLicense);
                lConnector.initialize();
                s_Connector = lConnector;
                OfflineModeEnabled = false;
            }
            catch (Exception lException)
            {
                Logger.LogError("VulcanManager : simulator login failed, " + lException.Message);
            }
        }

        /// <summary>
        /// Works without the platform: an offline trainee, and the learning path of the offline file.
        /// </summary>
        public static void InitOfflineMode()
        {
            // No connector is created or cleared here. While this flag is set,
            // GetTraineeLearningPath reads the file, and the other requests still go through any
            // existing connector.
            OfflineModeEnabled = true;
            LoggedUser = new User { firstName = "Offline", lastName = "Trainee" };
        }

        public static bool HasRight(Exercise pExercise)
        {
            // Goes through the property, so the licence manager is created here if it does not
            // exist yet.
            return VulcanLicenseManager.hasRight(pExercise);
        }

        public static void GetClassesList(int pFirst, int pCount, Action pCallback)
        {
            // Paged request, where pFirst is the first index and pCount the page size.
            Classes = s_Connector?.requestGetClasses(pFirst, pCount);
            pCallback?.Invoke();
        }

        public static void GetUsersByClassId(string pClassId, int pFirst, int pCount, Action pCallback)
        {
            // GetUsersByClassId and GetAllUsers both write the same Users property, so the last
            // call made wins.
            Users = s_Connector?.requestGetUsersByClassId(pClassId, pFirst, pCount);
            pCallback?.Invoke();
        }

        public static void GetAllUsers(int pFirst, int pCount, Action pCallback)
        {
            Users = s_Connector?.requestGetAllUsers(pFirst, pCount);
            pCallback?.Invoke();
        }

        public static void GetTrainee(string pEmail, Action pCallback)
        {
            // Looks up a user by e-mail into CheckedUser, leaving LoggedUser untouched.
            CheckedUser = s_Connector?.requestGetSpecificUser(pEmail);
            pCallback?.Invoke();
        }

        public static void LoginTrainee(User pUser, Action pCallback)
        {
            // LoggedUser takes the connector's answer, not pUser itself.
            LoggedUser = s_Connector?.requestLoginTrainee(pUser);
            pCallback?.Invoke();
        }

        public static void LogoutTrainee(Action pCallback = null)
        {
            // The platform is told only when a trainee is logged, but the local trainee state is
            // cleared in every case. SelectedExercise, RunningExercise and ResultId are left as
            // they are.
            if (LoggedUser != null)
            {
                s_Connector?.requestLogoutTrainee(LoggedUser);
            }
            LoggedUser = null;
            LearningPath = null;
            LearningPathSummary = null;
            pCallback?.Invoke();
        }

        public static void GetTraineeLearningPath(Action pCallback)
        {
            // Offline, the path is read from a JSON file; a missing or malformed file is logged
            // and leaves the previous LearningPath in place.
            if (OfflineModeEnabled)
            {
                try
                {
                    // If VulcanConfig.LearningPathFilePath is rooted, Path.Combine returns it
                    // alone and dataPath is dropped.
                    string lPath = Path.Combine(Application.dataPath, VulcanConfig.LearningPathFilePath);
                    LearningPath = JsonConvert.DeserializeObject<LearningPath>(File.ReadAllText(lPath));
                }
                catch (Exception lException)
                {
                    Logger.LogError("VulcanManager : could not read the offline learning path (" + lException.Message + ")");
                }
            }
            else
            {
                LearningPath = s_Connector?.requestGetTraineeLearningPath(LoggedUser);
            }
            pCallback?.Invoke();
        }

        public static void GetTraineeLearningPathSummary(Action pCallback)
        {
            LearningPathSummary = s_Connector?.requestGetTraineeLearningPathSummary(LoggedUser);
            pCallback?.Invoke();
        }

        public static void GetLearningPathExercise(ExerciseSummary pExerciseSummary, Action pCallback)
        {
            SelectedExercise = s_Connector?.requestGetExercise(LoggedUser, pExerciseSummary);
            pCallback?.Invoke();
        }

        public static void RunExercise(Exercise pExercise)
        {
            // Clearing ResultId makes InitResultData hand out results with no id until
            // SendSimpleResult stores the one the platform returns.
            RunningExercise = pExercise;
            ResultId = null;
            Logger.LogInfo("VulcanManager : exercise " + pExercise.tag + " running");
        }

        public static void StopExercise()
        {
            // Only logs; RunningExercise and ResultId stay set, so an UpdateResult can still
            // follow.
            Logger.LogInfo("VulcanManager : exercise " + RunningExercise?.tag + " stopped");
        }

        /// <summary>
        /// A result for the running exercise of the learning path.
        /// </summary>
        public static Result InitResultData()
        {
            // RunningExercise must be set, since its fields are read directly. A null LearningPath
            // only gives a null learningPathId, and failureCode starts empty rather than null.
            return new Result
            {
                id = ResultId,
                exerciseId = RunningExercise.id,
                learningPathId = LearningPath?.id,
                pathExerciseOrder = RunningExercise.pathExerciseOrder,
                stepId = RunningExercise.pathExerciseId,
                failureCode = string.Empty
            };
        }

        public static void SendSimpleResult(Result pResult, Action pCallback)
        {
            if (s_Connector != null)
            {
                // The returned id is what UpdateResult sends and what the next InitResultData puts
                // in Result.id.
                ResultId = s_Connector.requestSendSimpleResult(LoggedUser, pResult);
            }
            else
            {
                // Without a connector, ResultId stays as it was, which is null right after
                // RunExercise.
                Logger.LogInfo("VulcanManager : not connected, result kept local " + pResult);
            }
            pCallback?.Invoke();
        }

        public static void UpdateResult(Result pResult, Action pCallback)
        {
            // Sends ResultId, so a SendSimpleResult must come first; without a connector nothing
            // is sent.
            s_Connector?.requestUpdateResult(LoggedUser, ResultId, pResult);
            pCallback?.Invoke();
        }
    }
}
