/*
 * Connects the simulator to a remote web API and to event hub ingestion endpoints.
 * requestSimulatorLogin posts the license serial number and activation key as form fields and
 * keeps the returned token in mAuthToken. Every later request builds a new VulcanWebClient from
 * that token, so initialize must run first, and finalize clears the token. Each request method
 * copies the license organization id (and, for trainee routes, the user id) into the client
 * session, calls one route, logs, and turns any exception into null, false or an empty string. The
 * streaming methods post the shared VulcanOverseer buffers once per second and remove only what
 * was sent, while the stop methods wait for those buffers to drain and then set the flags that end
 * the loops.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using Vulcan.Config;
using Vulcan.License;
using Vulcan.Objects.Com;
using Vulcan.Objects.Pedagogy;
using Vulcan.Objects.User;
using Vulcan.Utils;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Globalization;
using System.Security.Cryptography;

/// <summary>
/// Values count up from LEARNER = 0 in declaration order, so TRAINER is 1, ADMINISTRATOR 2 and
/// ROLE_SUPER_ADMIN 3; these integers are what a numeric serialization of the enum carries.
/// </summary>
public enum UserRoleEnum
{
    LEARNER = 0,
    TRAINER,
    ADMINISTRATOR,
    ROLE_SUPER_ADMIN
}

namespace Vulcan.Com
{
    public class VulcanConnector : IVulcanConnector
    {
        public const string Host = "https://simulator-dev-webapi.example";
        /// <summary>
        /// Base address that every route string is appended to. It is set from the license host in
        /// the constructor, and its public setter lets a caller redirect every later request.
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// Supplies the login credentials and the organization and product ids that every request
        /// copies into the client session.
        /// </summary>
        VulcanLicense mLicense = null;
        /// <summary>
        /// Null until requestSimulatorLogin succeeds and again after a successful logout. Every
        /// VulcanWebClient is constructed with this value, so requests made before login are built
        /// with null.
        /// </summary>
        KeycloakToken mAuthToken = null;

        // EvH tokens
        private string samplesEvhToken;
        /// <summary>
        /// Like the samples token above, this is created once when its sending loop starts and is
        /// reused for every post in that loop.
        /// </summary>
        private string eventsEvhToken;
        /// <summary>
        /// Shared by both streaming loops and both stop waits. A failed post in either sender sets
        /// it, which ends every loop that checks it. Each sending loop resets it to false when it
        /// exits.
        /// </summary>
        private bool error;
        /// <summary>
        /// Set by requestStopSamples to end the samples loop. The loop clears it on exit, so a
        /// later requestSendSamples call starts again.
        /// </summary>
        private bool stopSamples;
        /// <summary>
        /// Set by requestStopEvents to end the events loop. The loop clears it on exit, so a later
        /// requestSendEvents call starts again.
        /// </summary>
        private bool stopEvents;

        /// <summary>
        /// One static instance shared by all connectors, used only for the event hub posts. Web API
        /// calls go through VulcanWebClient instead.
        /// </summary>
        static readonly HttpClient httpClient = new HttpClient();

        /// <summary>
        /// Accepts a server certificate only when the TLS handshake reported no policy errors. A
        /// name mismatch, an untrusted chain or a missing certificate makes it return false and the
        /// connection is refused.
        /// </summary>
        private static bool ValidateRemoteCertificate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None)
            {
                return true;
            }

            return false;
        }

        public VulcanConnector(VulcanLicense pLicense)
        {
            // ServicePointManager is static, so this callback applies process-wide rather than
            // only to this connector, and each new connector assigns it again.
            ServicePointManager.ServerCertificateValidationCallback = ValidateRemoteCertificate;
            mLicense = pLicense;
            Url = pLicense.host;
            // The realm name is pushed into the VulcanAPI singleton before any route is built,
            // because later route strings are produced by that instance.
            VulcanAPI.Instance.setRealmName(VulcanConfig.RealmName);
        }

        /// <summary>
        /// Throws rather than returning false, so a caller cannot go on with a null token. The
        /// underlying cause appears only in the log written by requestSimulatorLogin.
        /// </summary>
        public void initialize()
        {
            if (!requestSimulatorLogin())
                throw new Exception("VulcanConnector.initialize: failed");
        }
        /// <summary>
        /// A plain public method, not a C# finalizer (those are written ~ClassName). It throws when
        /// logout fails, mirroring initialize.
        /// </summary>
        public void finalize()
        {
            if (!requestSimulatorLogout())
                throw new Exception("VulcanConnector.finalize: failed");
        }

        public Classes getOrganization()
        {
            return new Classes();
        }

        public Users getUsersByClassId(string pClassId)
        {
            return new Users();
        }

        public KeycloakToken GetAuthToken()
        {
            return mAuthToken;
        }

        /// <summary>
        /// Obtains the simulator token with a form post. The client is built with a null token
        /// because none exists yet. The license serial number and activation key are sent as
        /// username and password, next to the grant type, client id, client secret and scope read
        /// from VulcanConfig.
        /// </summary>
        public bool requestSimulatorLogin()
        {
            try
            {
                using (VulcanWebClient tDummyWebClient = new VulcanWebClient(null, 30000))
                {
                    // Prepare login form
                    NameValueCollection tValues = new NameValueCollection();
                    tValues["grant_type"] = VulcanConfig.GrantType;
                    tValues["client_id"] = VulcanConfig.ClientId;
                    tValues["client_secret"] = VulcanConfig.ClientSecret;
                    tValues["scope"] = VulcanConfig.Scope;
                    tValues["username"] = mLicense.serialNumber;
                    tValues["password"] = mLicense.activationKey;
                    // routePost deserializes the response into a KeycloakToken. A null result
                    // counts as a failed login. If the call throws, the assignment never happens
                    // and mAuthToken keeps its previous value.
                    mAuthToken = tDummyWebClient.routePost<KeycloakToken>(Url + VulcanAPI.getSimulatorLoginRoute(), tValues);

                    if (mAuthToken != null)
                    {
                        Logger.LogInfo("VulcanConnector : Simulator login succeeded");
                        return true;
                    }
                    else
                    {
                        Logger.LogError("VulcanConnector : Simulator login failed");
                        return false;
                    }
                }
            }
            catch (Exception tException)
            {
                Logger.LogError("VulcanConnector : Simulator login exception " + tException);
                return false;
            }
        }

        /// <summary>
        /// Sends the id_token from the current token inside the logout route. If no login happened,
        /// mAuthToken is null and the dereference throws inside the try, so the method logs and
        /// returns false, and finalize then throws.
        /// </summary>
        public bool requestSimulatorLogout()
        {
            try
            {
                using (VulcanWebClient tWebClient = new VulcanWebClient(mAuthToken, 30000))
                {
                    // Simulator logout
                    tWebClient.routeGet(Url + VulcanAPI.getSimulatorLogoutRoute(mAuthToken.id_token));
                    // Cleared only after routeGet returns without throwing, so a failed logout
                    // keeps the token usable.
                    mAuthToken = null;
                    Logger.LogInfo("VulcanConnector : Simulator logout succeeded");
                    return true;
                }
            }
            catch (Exception tException)
            {
                Logger.LogError("VulcanConnector : Simulator logout exception " + tException);
                return false;
            }
        }

        /// <summary>
        /// pFirst and pCount are handed to the route builder for paging. A response whose List is
        /// null makes the count in the log throw, so that case also ends in the catch and returns
        /// null.
        /// </summary>
        public Classes requestGetClasses(int pFirst, int pCount)
        {
            try
            {
                using (VulcanWebClient tWebClient = new VulcanWebClient(mAuthToken, 30000))
                {
                    // Request classes
                    tWebClient.VulcanSession.currentOrganizationId = mLicense.organizationId;
                    Classes tClasses = tWebClient.routeGet<Classes>(Url + VulcanAPI.getClassesListRoute(pFirst, pCount));
                    Logger.LogInfo("VulcanConnector : Get classes list succeeded (count : " + tClasses.List.Count + ")");
                    return tClasses;
                }
            }
            catch (Exception tException)
            {
                Logger.LogError("VulcanConnector : Get classes list failed, exception " + tException);
                Logger.LogInfo("VulcanConnector : Attempting get classes old...");
                return null;
            }
        }

        /// <summary>
        /// Unlike the classes request, this also sets the product id in the session. Callers get
        /// null on any failure, so a null check tells failure apart from an empty user list.
        /// </summary>
        public Users requestGetUsersByClassId(string pClassId, int pFirst, int pCount)
        {
            try
            {
                using (VulcanWebClient tWebClient = new VulcanWebClient(mAuthToken, 30000))
                {
                    // Request class users
                    tWebClient.VulcanSession.currentOrganizationId = mLicense.organizationId;
                    tWebClient.VulcanSession.productId = mLicense.product.id;
                    Users tUsers = tWebClient.routeGet<Users>(Url + VulcanAPI.getUsersByClassIdRoute(pClassId, pFirst, pCount));
                    Logger.LogInfo("VulcanConnector : Get class " + pClassId + " users list succeeded (count : " + tUsers.List.Count + ")");
                    return tUsers;
                }
            }
            catch (Exception tException)
            {
                Logger.LogError("VulcanConnector : Get class " + pClassId + " users list failed, exception " + tException);
                return null;
            }
        }

        /// <summary>
        /// Same session setup as the per-class request, but calls the organization-wide users
        /// route. Paging works the same way, through pFirst and pCount.
        /// </summary>
        public Users requestGetAllUsers(int pFirst, int pCount)
        {
            try
            {
                using (VulcanWebClient tWebClient = new VulcanWebClient(mAuthToken, 30000))
                {
                    // Request organization users
                    tWebClient.VulcanSession.currentOrganizationId = mLicense.organizationId;
                    tWebClient.VulcanSession.productId = mLicense.product.id;
                    Users tUsers = tWebClient.routeGet<Users>(Url + VulcanAPI.getAllUsersRoute(pFirst, pCount));
                    Logger.LogInfo("VulcanConnector : Get organization users list succeeded (count : " + tUsers.List.Count + ")");
                    return tUsers;
                }
            }
            catch (Exception tException)
            {
                Logger.LogError("VulcanConnector : Get organization users list failed, exception " + tException);
                return null;
            }
        }

        /// <summary>
        /// The email is wrapped in an IdElement and posted as the request body, typed as object for
        /// the routePost call. The server's User is returned, or null on failure.
        /// </summary>
        public User requestGetSpecificUser(string pEmail)
        {
            try
            {
                using (VulcanWebClient tWebClient = new VulcanWebClient(mAuthToken, 30000))
                {
                    // Request trainee
                    tWebClient.VulcanSession.currentOrganizationId = mLicense.organizationId;
                    IdElement<string> tUserEmail = new IdElement<string>(pEmail);
                    User tTrainee = tWebClient.routePost<object, User>(Url + VulcanAPI.getSpecificUserRoute(), tUserEmail);
                    Logger.LogInfo("VulcanConnector : Trainee " + tTrainee.id + " successfully retrieved");
                    return tTrainee;
                }
            }
            catch (Exception tException)
            {
                Logger.LogError("VulcanConnector : Trainee retrieval failed, exception " + tException);
                return null;
            }
        }

        /// <summary>
        /// Posts the user's email and pin as LoginCredentials. The trainee calls below read .id
        /// from the User they are given, so callers should keep the User returned here, which
        /// carries the server-assigned id.
        /// </summary>
        public User requestLoginTrainee(User pUser)
        {
            try
            {
                using (VulcanWebClient tWebClient = new VulcanWebClient(mAuthToken, 30000))
                {
                    // Request trainee
                    tWebClient.VulcanSession.currentOrganizationId = mLicense.organizationId;
                    var tCredentials = new LoginCredentials(pUser.email, pUser.pin);
                    Logger.LogInfo("VulcanConnector : Begin log in user " + pUser.email);
                    User tTrainee = tWebClient.routePost<LoginCredentials, User>(Url + VulcanAPI.getUserLoginRoute(), tCredentials);
                    Logger.LogInfo("VulcanConnector : Trainee " + tTrainee.id + " successfully logged in");
                    return tTrainee;
                }
            }
            catch (Exception tException)
            {
                Logger.LogError("VulcanConnector : Trainee login failed, exception " + tException);
                return null;
            }
        }

        /// <summary>
        /// Tries the logout route first. On any exception it retries once with a rewritten route
        /// and returns true if either attempt completes without throwing. It returns false only
        /// when both attempts fail.
        /// </summary>
        public bool requestLogoutTrainee(User pLoggedUser)
        {
            try
            {
                using (VulcanWebClient tWebClient = new VulcanWebClient(mAuthToken, 30000))
                {
                    // Request trainee logout
                    tWebClient.VulcanSession.currentOrganizationId = mLicense.organizationId;
                    tWebClient.VulcanSession.currentSimulatorUserId = pLoggedUser.id;
                    string tResultId = tWebClient.routeGet(Url + VulcanAPI.getUserLogoutRoute());
                    Logger.LogInfo("VulcanConnector : Trainee successfully logout");
                    return true;
                }
            }
            catch (Exception tException)
            {
                Logger.LogError("VulcanConnector : Trainee logout failed, exception " + tException);
                Logger.LogInfo("VulcanConnector : Attempting trainee logout old...");
                try
                {
                    using (VulcanWebClient tWebClient = new VulcanWebClient(mAuthToken, 30000))
                    {
                        // Request trainee logout
                        tWebClient.VulcanSession.currentOrganizationId = mLicense.organizationId;
                        tWebClient.VulcanSession.currentSimulatorUserId = pLoggedUser.id;
                        // string.Replace is ordinal and case-sensitive and replaces every
                        // occurrence of "simu" in the route with "fe", not only the first.
                        string tResultId = tWebClient.routeGet(Url + VulcanAPI.getUserLogoutRoute().Replace("simu", "fe"));
                        Logger.LogInfo("VulcanConnector : Trainee successfully logout (old)");
                        return true;
                    }
                }
                catch (Exception tException2)
                {
                    Logger.LogError("VulcanConnector : Trainee logout (old) failed, exception " + tException2);
                    return false;
                }
            }
        }

        /// <summary>
        /// The session user id decides whose learning path the server returns. A null exercises
        /// list makes the count in the log throw, which ends in the catch and returns null.
        /// </summary>
        public LearningPath requestGetTraineeLearningPath(User pLoggedUser)
        {
            try
            {
                using (VulcanWebClient tWebClient = new VulcanWebClient(mAuthToken, 30000))
                {
                    // Request trainee learning path
                    tWebClient.VulcanSession.currentOrganizationId = mLicense.organizationId;
                    tWebClient.VulcanSession.currentSimulatorUserId = pLoggedUser.id;
                    LearningPath tLearningPath = tWebClient.routeGet<LearningPath>(Url + VulcanAPI.getLoggedTraineeLearningPathRoute());
                    Logger.LogInfo("VulcanConnector : Get logged trainee learning path succeeded (exercises count : " + tLearningPath.exercises.Count + ")");
                    return tLearningPath;
                }
            }
            catch (Exception tException)
            {
                Logger.LogError("VulcanConnector : Get logged trainee learning path failed, exception " + tException);
                return null;
            }
        }

        /// <summary>
        /// Calls the legacy summary route and deserializes into LearningPathSummaryLegacy. The
        /// method below does the same for the current route and type.
        /// </summary>
        public LearningPathSummaryLegacy requestGetTraineeLearningPathSummary_old(User pLoggedUser)
        {
            try
            {
                using (VulcanWebClient tWebClient = new VulcanWebClient(mAuthToken, 30000))
                {
                    // Request trainee learning path summary
                    tWebClient.VulcanSession.currentOrganizationId = mLicense.organizationId;
                    tWebClient.VulcanSession.currentSimulatorUserId = pLoggedUser.id;
                    LearningPathSummaryLegacy tLearningPathSummary = tWebClient.routeGet<LearningPathSummaryLegacy>(Url + VulcanAPI.getLoggedTraineeLPSummaryRoute_old());
                    Logger.LogInfo("VulcanConnector : Get logged trainee learning path summary (LEGACY) succeeded");
                    return tLearningPathSummary;
                }
            }
            catch (Exception tException)
            {
                Logger.LogError("VulcanConnector : Get logged trainee learning path summary (LEGACY) failed, exception " + tException);
                return null;
            }
        }

        /// <summary>
        /// Same session setup as the legacy variant, but it uses the current summary route and the
        /// LearningPathSummary type.
        /// </summary>
        public LearningPathSummary requestGetTraineeLearningPathSummary(User pLoggedUser)
        {
            try
            {
                using (VulcanWebClient tWebClient = new VulcanWebClient(mAuthToken, 30000))
                {
                    // Request trainee learning path summary
                    tWebClient.VulcanSession.currentOrganizationId = mLicense.organizationId;
                    tWebClient.VulcanSession.currentSimulatorUserId = pLoggedUser.id;
                    LearningPathSummary tLearningPathSummary = tWebClient.routeGet<LearningPathSummary>(Url + VulcanAPI.getLoggedTraineeLPSummaryRoute());
                    Logger.LogInfo("VulcanConnector : Get logged trainee learning path summary succeeded");
                    return tLearningPathSummary;
                }
            }
            catch (Exception tException)
            {
                Logger.LogError("VulcanConnector : Get logged trainee learning path summary failed, exception " + tException);
                return null;
            }
        }

        /// <summary>
        /// Only the id of the summary is used, to build the exercise route. A null pExerciseSummary
        /// throws inside the try and returns null.
        /// </summary>
        public Exercise requestGetExercise(User pLoggedUser, ExerciseSummary pExerciseSummary)
        {
            try
            {
                using (VulcanWebClient tWebClient = new VulcanWebClient(mAuthToken, 30000))
                {
                    // Request learning path exercise
                    tWebClient.VulcanSession.currentOrganizationId = mLicense.organizationId;
                    tWebClient.VulcanSession.currentSimulatorUserId = pLoggedUser.id;
                    Exercise tExercise = tWebClient.routeGet<Exercise>(Url + VulcanAPI.getExercise(pExerciseSummary.id));
                    Logger.LogInfo("VulcanConnector : Get logged trainee learning path exercise succeeded");
                    return tExercise;
                }
            }
            catch (Exception tException)
            {
                Logger.LogError("VulcanConnector : Get logged trainee learning path exercise failed, exception " + tException);
                return null;
            }
        }

        /// <summary>
        /// Posts the result and returns the id from the server's echoed Result, or null on failure.
        /// </summary>
        public string requestSendSimpleResult(User pLoggedUser, Result pResult)
        {
            try
            {
                using (VulcanWebClient tWebClient = new VulcanWebClient(mAuthToken, 30000))
                {
                    // Send simple result & assignments
                    tWebClient.VulcanSession.currentOrganizationId = mLicense.organizationId;
                    tWebClient.VulcanSession.currentSimulatorUserId = pLoggedUser.id;
                    Result tResult = tWebClient.routePost<Result, Result>(Url + VulcanAPI.getAddSimpleResultRoute(), pResult);
                    Logger.LogInfo("VulcanConnector : Simple result " + tResult.id + " successfully sent");
                    return tResult.id;
                }
            }
            catch (Exception tException)
            {
                Logger.LogError("VulcanConnector : Simple result sending failed, exception " + tException);
                return null;
            }
        }

        /// <summary>
        /// Asks the server to create a result id. On failure it returns string.Empty rather than
        /// null. The streaming senders skip any post whose resultId is empty, so passing a failed
        /// id to them leaves their loops idle.
        /// </summary>
        public string requestGetResultId(User pLoggedUser)
        {
            try
            {
                using (VulcanWebClient tWebClient = new VulcanWebClient(mAuthToken, 30000))
                {
                    // Request a result id
                    tWebClient.VulcanSession.currentOrganizationId = mLicense.organizationId;
                    tWebClient.VulcanSession.currentSimulatorUserId = pLoggedUser.id;
                    Result tResult = tWebClient.routeGet<Result>(Url + VulcanAPI.getScoreIdCreationRoute());
                    Logger.LogInfo("VulcanConnector : Get score id succeeded (id : " + tResult.id + ")");                  
                    return tResult.id;
                }
            }
            catch (Exception tException)
            {
                Logger.LogError("VulcanConnector : Get score id failed, exception " + tException);
                return string.Empty;
            }
        }

        /// <summary>
        /// Sends the result with PUT to the route for pResultId. The response object is not read,
        /// so true only means that no exception was raised.
        /// </summary>
        public bool requestUpdateResult(User pLoggedUser, string pResultId, Result pResult)
        {
            try
            {
                using (VulcanWebClient tWebClient = new VulcanWebClient(mAuthToken, 30000))
                {
                    // Update the result
                    tWebClient.VulcanSession.currentOrganizationId = mLicense.organizationId;
                    tWebClient.VulcanSession.currentSimulatorUserId = pLoggedUser.id;
                    Result tResult = tWebClient.routePut<Result, Result>(Url + VulcanAPI.getUpdateScoreRoute(pResultId), pResult);
                    Logger.LogInfo("VulcanConnector : Result " + pResultId + " successfully updated");
                    return true;
                }
            }
            catch (Exception tException)
            {
                Logger.LogError("VulcanConnector : Result update failed, exception " + tException);
                return false;
            }
        }

        /// <summary>
        /// Builds a Shared Access Signature. The expiry is the current Unix time in seconds plus
        /// one week. The signed string is the URL-encoded resource URI, a newline, and the expiry.
        /// The HMAC-SHA256 of that string under the UTF-8 key bytes is base64-encoded and
        /// URL-encoded into sig. Example: at 1,700,000,000 seconds since the epoch, se becomes
        /// 1700604800.
        /// </summary>
        private string CreateToken(string eventHubName, string keyName, string key)
        {
            string evhAddress = VulcanAPI.getEventHubTokenURI(eventHubName);
            TimeSpan fromEpochStart = DateTime.UtcNow - new DateTime(1970, 1, 1);
            // 60 * 60 * 24 * 7 = 604800 seconds.
            int oneWeek = 60 * 60 * 24 * 7; // one week in seconds
            string expiry = Convert.ToString((int)fromEpochStart.TotalSeconds + oneWeek);
            // The sr field below carries the same URL-encoded URI, because the service recomputes
            // the signature from sr and se. The two encodings must therefore match.
            string stringToSign = HttpUtility.UrlEncode(evhAddress) + "\n" + expiry;
            HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key));
            string signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(stringToSign)));
            string sasToken =
                string.Format(CultureInfo.InvariantCulture, "sr={0}&sig={1}&se={2}&skn={3}",
                    HttpUtility.UrlEncode(evhAddress), HttpUtility.UrlEncode(signature), expiry, keyName);

            return sasToken;
        }

        /// <summary>
        /// Creates the samples token once, then repeats post-and-wait until stopSamples or error is
        /// set. On exit it resets both flags. The token is stored in the field so that
        /// requestStopSamples can reuse it for the end message.
        /// </summary>
        public async Task requestSendSamples(string resultId, string simTag)
        {
            // A default CancellationToken can never be cancelled, so the loop notices a stop flag
            // only after the current post and the 1000 delay have both finished.
            var ct = new CancellationToken();


            samplesEvhToken = CreateToken(VulcanAPI.SamplesEventName, VulcanAPI.EventHubKeyName, VulcanAPI.EventHubAccessKey);
            Logger.LogInfo("Beginning to send samples");
            while (!stopSamples && !error)
            {
                //start the async sending job for samples
                await SendSamplesAsync(samplesEvhToken, resultId, simTag);
                await Task.Delay(1000, ct);
            }
            Logger.LogInfo("Samples sending stopped");
            stopSamples = false;
            error = false;
        }

        /// <summary>
        /// Posts the whole shared sensor list in one JSON body. Failures are logged and raise the
        /// shared error flag instead of propagating, which ends the calling loop.
        /// </summary>
        private async Task SendSamplesAsync(string evhToken, string resultId, string simTag)
        {
            // Skips the post when there are no sensors, when the first sensor has no timestamps,
            // or when the result id is empty. The loop simply tries again after the next delay.
            if (VulcanOverseer.Samples?.Count == 0 || VulcanOverseer.Samples[0].timestamps?.Count == 0 || resultId == string.Empty)
                return;

            try
            {
                ResultSamples dataToSend = new ResultSamples()
                {
                    resultId = resultId,
                    issuerId = simTag,
                    sensors = VulcanOverseer.Samples
                };

                // Serialization takes its snapshot of every sensor here, and the counts used for
                // trimming are captured right after.
                string itemToSend = JsonConvert.SerializeObject(dataToSend);
                // Only what was sent is removed: samples added while the post is in flight go with the next one
                List<int[]> sentCounts = VulcanOverseer.Samples.ConvertAll(sensor => new[] { sensor.timestamps.Count, sensor.values.Count, sensor.scores.Count });
                StringContent content = new StringContent(itemToSend, Encoding.UTF8, "application/json");
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, VulcanAPI.getEventHubURI(VulcanAPI.SamplesEventName)) { Content = content };
                // The token from CreateToken is sent under the SharedAccessSignature scheme.
                request.Headers.Authorization = new AuthenticationHeaderValue("SharedAccessSignature", evhToken);
                var response = await httpClient.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    // Trims each sensor's timestamps, values and scores by the counts captured
                    // before the post, matched by index. Sensor i must therefore still be at
                    // position i. Example: 5 timestamps were sent and 2 arrived meanwhile, so
                    // RemoveRange(0, 5) leaves the 2 new ones.
                    for (int i = 0; i < sentCounts.Count; i++)
                    {
                        VulcanOverseer.Samples[i].timestamps.RemoveRange(0, sentCounts[i][0]);
                        VulcanOverseer.Samples[i].values.RemoveRange(0, sentCounts[i][1]);
                        VulcanOverseer.Samples[i].scores.RemoveRange(0, sentCounts[i][2]);
                    }
                }
                else
                {
                    // A non-success status becomes an exception so that it takes the same catch
                    // path: it is logged, the error flag is set, and the buffered data stays in
                    // place.
                    throw new Exception(response.ToString());
                }
            }
            catch (Exception e)
            {
                Logger.LogError(string.Format("An error happened while sending samples to result id {0}: {1}", resultId, e));
                error = true;
            }
        }

        /// <summary>
        /// Polls once per second until the first sensor has no timestamps or an error is set. Only
        /// that first sensor is checked. It then posts a body with isResultEnd true and no sensors,
        /// signed with the token stored by the running loop.
        /// </summary>
        public async Task requestStopSamples(string resultId, string simTag)
        {
            while (VulcanOverseer.Samples[0]?.timestamps.Count != 0 && !error)
            {
                //wait for all samples to be sent
                await Task.Delay(1000);
            }

            // send end of results samples message
            try
            {
                ResultSamples dataToSend = new ResultSamples()
                {
                    resultId = resultId,
                    issuerId = simTag,
                    isResultEnd = true
                };

                string itemToSend = JsonConvert.SerializeObject(dataToSend);

                StringContent content = new StringContent(itemToSend, Encoding.UTF8, "application/json");

                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, VulcanAPI.getEventHubURI(VulcanAPI.SamplesEventName)) { Content = content };
                request.Headers.Authorization = new AuthenticationHeaderValue("SharedAccessSignature", samplesEvhToken);
                var response = await httpClient.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    Logger.LogInfo("Succesfully sent result end to samples event hub ");
                    // Setting stopSamples after the end marker is accepted makes the loop exit at
                    // its next check, after its current delay.
                    stopSamples = true;
                }
                else
                {
                    throw new Exception(response.ToString());
                }
            }
            catch (Exception e)
            {
                Logger.LogError(string.Format("An error happened while sending samples result end flag to result id {0}: {1}", resultId, e));
                // On failure the loop is still stopped, but the exception is rethrown. Unlike the
                // other methods, the caller sees this failure.
                stopSamples = true;
                throw;
            }
        }
        /// <summary>
        /// Same structure as the samples loop, but it uses the events token, the events route and
        /// the stopEvents flag.
        /// </summary>
        public async Task requestSendEvents(string resultId, string simTag)
        {
            var ct = new CancellationToken();

            eventsEvhToken = CreateToken(VulcanAPI.EventsEventName, VulcanAPI.EventHubKeyName, VulcanAPI.EventHubAccessKey);
            Logger.LogInfo("Beginning to send events");
            while (!stopEvents && !error)
            {
                //start the async sending job for events
                await SendEventsAsync(eventsEvhToken, resultId, simTag);
                await Task.Delay(1000, ct);
            }
            Logger.LogInfo("Events sending stopped");
            stopEvents = false;
            error = false;
        }

        private async Task SendEventsAsync(string evhToken, string resultId, string simTag)
        {

            // Holds back events while VulcanOverseer.ImageUploading is true. They stay buffered
            // and go out with the first post after that flag clears.
            if (VulcanOverseer.ImageUploading || VulcanOverseer.Events?.Count == 0 || resultId == string.Empty)
                return;

            try
            {
                Vulcan.Objects.Pedagogy.ResultEvents dataToSend = new Vulcan.Objects.Pedagogy.ResultEvents()
                {
                    resultId = resultId,
                    issuerId = simTag,
                    events = VulcanOverseer.Events
                };

                string itemToSend = JsonConvert.SerializeObject(dataToSend);
                // Only what was sent is removed: events added while the post is in flight go with the next one
                int sentCount = VulcanOverseer.Events.Count;
                StringContent content = new StringContent(itemToSend, Encoding.UTF8, "application/json");
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, VulcanAPI.getEventHubURI(VulcanAPI.EventsEventName)) { Content = content };
                request.Headers.Authorization = new AuthenticationHeaderValue("SharedAccessSignature", evhToken);
                var response = await httpClient.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    // Removes only the events counted before the post. Example: 3 were sent and 1
                    // was added in flight, so 1 remains for the next round.
                    VulcanOverseer.Events.RemoveRange(0, sentCount);
                }
                else
                {
                    throw new Exception(response.ToString());
                }
            }
            catch (Exception e)
            {
                Logger.LogError(string.Format("An error happened while sending events to result id {0}: {1}", resultId, e));
                error = true;
            }
        }

        /// <summary>
        /// Waits for the event buffer to empty, then sets stopEvents. No end marker is sent, unlike
        /// for samples. While ImageUploading stays true nothing is posted, so this wait lasts until
        /// that flag clears or an error occurs.
        /// </summary>
        public async Task requestStopEvents()
        {
            Logger.LogInfo("Events sending stop requested...");
            while (VulcanOverseer.Events.Count != 0 && !error)
            {
                //wait for all events to be sent
                await Task.Delay(1000);
            }

            stopEvents = true;
        }

        /// <summary>
        /// A synchronous overload that posts a Samplings body to the web API samples route for
        /// pResultId. It is separate from the event hub streaming overload with the same name, and
        /// the parameter lists select between them.
        /// </summary>
        public bool requestSendSamples(User pLoggedUser, string pResultId, Samplings pSamples)
        {
            try
            {
                using (var tWebClient = new VulcanWebClient(mAuthToken, 30000))
                {
                    // Send samples
                    tWebClient.VulcanSession.currentOrganizationId = mLicense.organizationId;
                    tWebClient.VulcanSession.currentSimulatorUserId = pLoggedUser.id;
                    var tResult = tWebClient.routePost<Samplings, Result>(Url + VulcanAPI.getSendingSamplesRoute(pResultId), pSamples);
                    Logger.LogInfo("VulcanConnector : Samples (count : " + pSamples.samplings.Count + ") successfuly sent for result id " + pResultId);
                    return true;
                }
            }
            catch (Exception tException)
            {
                Logger.LogError("VulcanConnector : Samples sending failed, exception " + tException);
                return false;
            }
        }

        /// <summary>
        /// Legacy overload. A null sampling or learningVars in pSamples makes the count in the log
        /// throw inside the try, so the method returns false even if the post already went through.
        /// </summary>
        public bool requestSendSamples(User pLoggedUser, string pResultId, LegacySamplingWrapper pSamples)
        {
            try
            {
                using (VulcanWebClient tWebClient = new VulcanWebClient(mAuthToken, 30000))
                {
                    // Send samples
                    tWebClient.VulcanSession.currentOrganizationId = mLicense.organizationId;
                    tWebClient.VulcanSession.currentSimulatorUserId = pLoggedUser.id;
                    string tResult = tWebClient.routePost<LegacySamplingWrapper>(Url + VulcanAPI.getSendingLegacySamplesRoute(pResultId), pSamples);
                    Logger.LogInfo("VulcanConnector : (LEGACY) Samples (count : " + pSamples.sampling.learningVars.Count + ") successfuly sent for result id " + pResultId);
                    return true;
                }
            }
            catch (Exception tException)
            {
                Logger.LogError("VulcanConnector : (LEGACY) Samples sending failed, exception " + tException);
                return false;
            }
        }

        /// <summary>
        /// Posts a legacy result with its sensor data. The response is not read, so true only means
        /// that no exception was raised.
        /// </summary>
        public bool requestSendResultWithSensors(User pLoggedUser, LegacyResult pResult)
        {
            try
            {
                using (VulcanWebClient tWebClient = new VulcanWebClient(mAuthToken, 30000))
                {
                    // Send result
                    tWebClient.VulcanSession.currentOrganizationId = mLicense.organizationId;
                    tWebClient.VulcanSession.currentSimulatorUserId = pLoggedUser.id;
                    tWebClient.routePost<LegacyResult>(Url + VulcanAPI.getSendingLegacyScoreWithSensorsScore(), pResult);
                    Logger.LogInfo("VulcanConnector : (LEGACY) Result successfuly sent");
                    return true;
                }
            }
            catch (Exception tException)
            {
                Logger.LogError("VulcanConnector : (LEGACY) Result sending failed, exception " + tException);
                return false;
            }
        }
    }
}
