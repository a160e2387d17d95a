/*
 * Builds the path of each platform call by plain string concatenation. A lazily created singleton
 * holds only the realm name, which the two Keycloak routes read. Every other route is static, and
 * only the ids and paging values passed in vary it. The Event Hubs settings are public statics
 * that the owner fills before the two Event Hubs methods are used. No value is escaped, so ids and
 * tokens must already be URL-safe.
 */
namespace Vulcan.Com
{
    /// <summary>
    /// Routes of the Vulcan platform, relative to the licence host, and the Event Hubs settings.
    /// </summary>
    public class VulcanAPI
    {
        private static VulcanAPI sInstance;

        /// <summary>
        /// Created on the first read and kept for the rest of the run.
        /// </summary>
        public static VulcanAPI Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new VulcanAPI();
                }
                return sInstance;
            }
        }

        /// <summary>
        /// Set through setRealmName before any Keycloak route is built; concatenating a null realm
        /// yields an empty path segment instead.
        /// </summary>
        private string mRealmName;

        // Event Hubs namespace address (absolute, no trailing slash), set by the owner
        public static string EventHubBaseURI;

        public static string SamplesEventName = "samples";

        public static string EventsEventName = "events";

        public static string EventHubKeyName = "RootManageSharedAccessKey";

        public static string EventHubAccessKey = string.Empty;

        public void setRealmName(string pRealmName)
        {
            this.mRealmName = pRealmName;
        }

        // Keycloak

        public static string getSimulatorLoginRoute()
        {
            return "/auth/realms/" + Instance.mRealmName + "/protocol/openid-connect/token";
        }

        /// <summary>
        /// The id token is appended as given after 'id_token_hint='.
        /// </summary>
        public static string getSimulatorLogoutRoute(string pIdToken)
        {
            return "/auth/realms/" + Instance.mRealmName + "/protocol/openid-connect/logout?id_token_hint=" + pIdToken;
        }

        // Organization

        public static string getClassesListRoute(int pFirst, int pCount)
        {
            // Paging by offset and size: getClassesListRoute(20, 10) gives
            // '/api/simu/classes?first=20&count=10', the third page of ten.
            return "/api/simu/classes?first=" + pFirst + "&count=" + pCount;
        }

        public static string getUsersByClassIdRoute(string pClassId, int pFirst, int pCount)
        {
            return "/api/simu/classes/" + pClassId + "/users?first=" + pFirst + "&count=" + pCount;
        }

        public static string getAllUsersRoute(int pFirst, int pCount)
        {
            return "/api/simu/users?first=" + pFirst + "&count=" + pCount;
        }

        public static string getSpecificUserRoute()
        {
            return "/api/simu/users/search";
        }

        // Trainee session ("simu" is replaced by "fe" for the old logout route)

        public static string getUserLoginRoute()
        {
            return "/api/simu/users/login";
        }

        public static string getUserLogoutRoute()
        {
            return "/api/simu/users/logout";
        }

        // Learning path of the logged trainee

        public static string getLoggedTraineeLearningPathRoute()
        {
            return "/api/simu/learning-path";
        }

        public static string getLoggedTraineeLPSummaryRoute_old()
        {
            return "/api/simu/learning-path/summary/legacy";
        }

        public static string getLoggedTraineeLPSummaryRoute()
        {
            return "/api/simu/learning-path/summary";
        }

        public static string getExercise(string pExerciseId)
        {
            return "/api/simu/exercises/" + pExerciseId;
        }

        // Results

        public static string getAddSimpleResultRoute()
        {
            return "/api/simu/results";
        }

        public static string getScoreIdCreationRoute()
        {
            return "/api/simu/results/new";
        }

        /// <summary>
        /// This route and the three after it all hang on a result id, either in the path or, for
        /// the legacy score, in the body.
        /// </summary>
        public static string getUpdateScoreRoute(string pResultId)
        {
            return "/api/simu/results/" + pResultId;
        }

        public static string getSendingSamplesRoute(string pResultId)
        {
            return "/api/simu/results/" + pResultId + "/samples";
        }

        public static string getSendingLegacySamplesRoute(string pResultId)
        {
            return "/api/simu/results/" + pResultId + "/samples/legacy";
        }

        public static string getSendingLegacyScoreWithSensorsScore()
        {
            return "/api/simu/results/legacy";
        }

        // Event Hubs (absolute URIs)

        public static string getEventHubTokenURI(string pHubName)
        {
            // With hub name SamplesEventName this gives EventHubBaseURI + '/samples', the resource
            // that getEventHubURI extends with '/messages'.
            return EventHubBaseURI + "/" + pHubName;
        }

        public static string getEventHubURI(string pHubName)
        {
            return getEventHubTokenURI(pHubName) + "/messages";
        }
    }
}
