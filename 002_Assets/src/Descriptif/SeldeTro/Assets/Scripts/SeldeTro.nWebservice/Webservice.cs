/*
 * Static client for a remote training-statistics web API. It keeps the whole session in static
 * fields: the logged user, the coach's trainees, the current application with its missions, and
 * the mission being played. It sends form POSTs and query-string GETs through RequestManagerUNet
 * and reports each outcome to a (bool, string) callback. Every response body goes through
 * IsStatusOk, which parses the JSON and checks its "status" flag. The calls have an order: Login
 * sets mLoggedUser and then loads mCurrentApplication, a mission start needs that application, and
 * state, event and choice sends need the mCurrentMission that SendStartMission creates and
 * SendEndMission clears.
 */
using Torbebex.Falcon.RUNTIME.WebServices;
using UnityEngine;
using JsonFx.Json;
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine.Networking;

namespace SeldeTro.nWebservice
{
    /// <summary>
    /// Has only static members, so all callers share one session. Every URL is hostAPI followed by
    /// one of the relative URI_ paths below.
    /// </summary>
    public class Webservice
    {
        /// <summary>
        /// Null means nobody is logged in, which is what AUserIsLoged tests. Login sets it and
        /// Logout clears it. Its token is sent as the "apikey" field or query parameter of every
        /// authenticated request.
        /// </summary>
        public static User mLoggedUser = null;
        /// <summary>
        /// Each successful SendStartMission appends the Mission it creates here. No method in this
        /// class removes entries, so the list grows across missions.
        /// </summary>
        public static System.Collections.Generic.List<Mission> mAllMissionStats = new List<Mission>(); //All mission done by User or all mission to be done if logged as trainer
        /// <summary>
        /// Set only when the server accepts a mission start. State, event, choice, end-mission and
        /// skill requests refuse to run while it is null. SendEndMission terminates it and sets it
        /// back to null.
        /// </summary>
        public static Mission mCurrentMission = null; //Current mission done by User
        /// <summary>
        /// ExtractApprenants fills this list, and only with trainees who have content for the
        /// current application id. GetApprenants empties it before its request is sent.
        /// </summary>
        public static System.Collections.Generic.List<Apprenant> mApprenants = new List<Apprenant>();
        /// <summary>
        /// Nothing in this class assigns this field. When a caller sets it, SendStartMission
        /// updates this trainee's local try counters and sends this trainee's idPerso instead of
        /// the logged user's.
        /// </summary>
        public static Apprenant mSelectedApprenant = null; //Apprenant selected as current trainee, null if current user is the trainee
        /// <summary>
        /// GetInfosApplication sets this to null before its request and fills it again only when
        /// the response contains the requested id. While that request is pending, AddMission fails
        /// with "No current Application".
        /// </summary>
        public static ApplicationVR mCurrentApplication; //The Current application

        /// <summary>
        /// Relative paths are joined to this prefix by plain string concatenation, so it must
        /// already end with the separator the paths need, e.g. a trailing slash before
        /// "editor/login".
        /// </summary>
        public static string hostAPI = "";
        public static string host = "";
        
        /// <summary>
        /// Endpoint paths relative to hostAPI. They are public and not readonly, so other code can
        /// redirect a single call type at runtime.
        /// </summary>
        public static string URI_Login = "editor/login";
        public static string URI_GetApprenants = "editor/GetApprenantsList";
        public static string URI_GetInfosApplication = "stats-vr/get-infos-applications";
        public static string URI_CanAccessToApplication = "stats-vr/can-access-to-application";        
        public static string URI_GetApprenantForOneApplication = "stats-vr/get-apprenants-for-one-application";
        public static string URI_AddOrUpdateMissions = "stats-vr/add-or-update-missions";
        public static string URI_StartMission = "stats-vr/start-mission";
        public static string URI_EndMission = "stats-vr/end-mission";
        public static string URI_SendEvent = "stats-vr/send-event";
        public static string URI_ValidateSkill = "editor/validate-skill";
        public static string URI_GetSkill = "editor/get-skill-tree";
        public static string URI_GoToStats = "editor/go-to-stats";

        /// <summary>
        /// Checks an already deserialized response. Only a dictionary with a "status" entry that
        /// converts to true gives true and outputs that dictionary. When status is false it still
        /// outputs the dictionary and builds oErr from the "error" entry, e.g.
        /// {"status":false,"error":"bad key"} gives false with oErr "Error : bad key". Any
        /// exception, such as a non-dictionary body or a missing "error" entry, leaves oDic null.
        /// </summary>
        public static bool IsStatusOk(System.Object dicObj, out Dictionary<string, object> oDic, out string oErr)
        {
            oDic = null;
            oErr = "";

            // A null object, e.g. the JSON literal null, gives false with no log and no exception.
            if (dicObj == null)
            {
                oErr = "IsStatusOk error: Object not readable";     
                return false;
            }

            try
            {
                // The cast throws InvalidCastException when the body is a JSON array or a scalar,
                // and the catch below turns that into a false result.
                Dictionary<string, object> dic = (Dictionary<string, object>)dicObj;
                
                if (!dic.ContainsKey("status"))
                {
                    oErr = "IsStatusOk error: Status not found on response !!";
                    return false;
                }

                // Convert.ToBoolean accepts a bool, the strings "true" or "false" in any letter
                // case, and numbers, where any non-zero value counts as true. Any other string
                // throws FormatException, which is also caught below.
                bool status = Convert.ToBoolean(dic["status"]);
                if (Convert.ToBoolean(dic["status"]) == true)
                {                    
                    oDic = dic;
                    return true;
                }
                else
                {
                    // Reading dic["error"] throws when the key is absent. The catch then runs
                    // before the oDic assignment below, so the caller gets false with oDic still
                    // null.
                    Debug.LogError("IsStatusOk error: " + GetErrorMessage(dic["error"]));
                    oErr = "Error : " + GetErrorMessage(dic["error"]);
                    oDic = dic;
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                // Every failure inside the try ends here. oErr carries the exception message and
                // oDic stays null.
                Debug.LogError("IsStatusOk error: " + ex.Message);
                oErr = "Error : " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Overload for raw response text: JsonFx turns the JSON into nested objects, JSON objects
        /// becoming Dictionary&lt;string, object&gt;, and the checks above run on that result.
        /// </summary>
        public static bool IsStatusOk(string json, out Dictionary<string, object> oDic, out string oErr)
        {
            return IsStatusOk(JsonReader.Deserialize<System.Object>(json), out oDic, out oErr);
        }


        /// <summary>
        /// Returns the "error" value only when it is a string. Any other type, e.g. a nested
        /// object, makes the "as" cast give null, so callers build "Error : " with nothing after
        /// it.
        /// </summary>
        public static string GetErrorMessage(System.Object errorObj)
        {
            if (errorObj == null)
            {
                return "Error unknow";
            }

            return (errorObj as string);
        }

        /// <summary>
        /// Expects "error" to be an object carrying a numeric "code", e.g. {"code":403,...} gives
        /// 403, and null gives -1. A string error, or an object without "code", "message" or
        /// "method", throws.
        /// </summary>
        public static int GetErrorCode(System.Object errorObj)
        {
            if (errorObj == null)
            {
                return -1;
            }

            Dictionary<string, object> obj = (Dictionary<string, object>)errorObj;

            int code = Convert.ToInt32(obj["code"]);
            object message = obj["message"];
            object method = obj["method"];

            return code;
        }


        /// <summary>
        /// Posts the credentials. When the status is ok it builds mLoggedUser and, for a coach, the
        /// trainee list, then chains GetInfosApplication. That call uses SeldeTroDesc.GetAppId(),
        /// not the appId argument, so callback success means both the login and the application
        /// load succeeded. The callback also gets the login and password back.
        /// </summary>
        public static void Login(string login, string password, string appId
            , System.Action<bool /*res*/, string /*err*/, string /*fLogin*/, string /*fPass*/> callback)
        {
            string url;
            string fLogin = login;
            string fPass = password;
            
            WWWForm form = new WWWForm();
            form.AddField("username", login);
            form.AddField("password", password);
            // Fixed client marker. GetApprenants sends the same "playerVr" value as its "origin"
            // query parameter.
            form.AddField("origin", "playerVr");
            // The "application" field is added only for a non-empty appId; null or "" sends the
            // form without it.
            if (!String.IsNullOrEmpty(appId))
            {
                form.AddField("application", appId);
            }

            url = hostAPI + URI_Login;
            RequestManagerUNet.POST(url, form, null,
                    req =>
                    {
                        if (String.IsNullOrEmpty(req.www.error))
                        {
                            String error;
                            Dictionary<string, System.Object> dic;
                            if (IsStatusOk(req.www.downloadHandler.text, out dic, out error) == true)
                            {
                                string userIdPerso = dic["idPerso"] as string;
                                object nom = dic["nom"];
                                object prenom = dic["prenom"];
                                string token = dic["apikey"] as string;
                                // "role" is optional and defaults to "". "idPerso" and "apikey"
                                // are read directly, so a successful response must contain both.
                                string role = (string)(dic.ContainsKey("role") ? dic["role"] : "");

                                // The token built here becomes the apikey of every later request
                                // in this class.
                                mLoggedUser = new User(userIdPerso, password, token, role);

                                //If user is a coach retrieve all his apprenants Infos
                                if (dic.ContainsKey("apprenants") && dic["apprenants"].GetType() == typeof(Dictionary<string, System.Object>[]))
                                {
                                    ExtractApprenants((Dictionary<string, System.Object>[])(dic["apprenants"]));                                    
                                }

                                // Now getting infos for this application
                                GetInfosApplication(SeldeTroDesc.GetAppId()
                                    , (bool res2, string err2) =>
                                {
                                    // On this path error still holds the "" that IsStatusOk gave
                                    // on success. err2 is not passed on.
                                    if (res2)
                                    {
                                        callback?.Invoke(true, error, fLogin, fPass);
                                    }
                                    else
                                    {
                                        // Replaces the application-load error with a generic text,
                                        // so err2 is lost, and the login counts as failed even
                                        // though mLoggedUser is already set.
                                        error = "GetInfosApplication error";
                                        callback?.Invoke(false, error, login, password);

                                    }
                                });                            
                            }
                            else
                            {
                                // Status false or unparsable body: error carries IsStatusOk's
                                // message and mLoggedUser is left unchanged.
                                callback?.Invoke(false, error, login, password);
                            }

                            Debug.Log("<color=cyan>Request Response:</color> " + hostAPI + URI_Login);
                        } 
                        else
                        {
                            Debug.LogError("WebService: Login request error.\n" + hostAPI + URI_Login + "\n" + req.www.error);
                            // Transport failure: the caller gets the fixed text "Request error",
                            // and the details are only in the log.
                            callback?.Invoke(false, "Request error", fLogin, fPass);
                        }
                        
                    },
                    req =>
                    {
                        
                    });
        }

        /// <summary>
        /// Purely local: it clears mLoggedUser without any request. mApprenants,
        /// mCurrentApplication, mCurrentMission and mSelectedApprenant keep their values.
        /// </summary>
        public static void Logout(System.Action<bool /*res*/, string /*err*/> cb = null)
        {
            if (AUserIsLoged() == false)
            {
                Debug.LogError("Logout: Nobody logged.");
                cb?.Invoke(false, "Logout: Nobody logged.");
                return;
            }

            mLoggedUser = null;
            cb?.Invoke(true, "");
            
        }

        /// <summary>
        /// Single test of session state used as the guard by most request methods.
        /// </summary>
        public static bool AUserIsLoged()
        {
            return (mLoggedUser != null);
        }

        public static User UserLoged()
        {
            return mLoggedUser;
        }

        /// <summary>
        /// Rebuilds mApprenants from the trainee dictionaries of a login or list response.
        /// "lastName", "firstName" and "idPerso" are cast directly and must be present. "role",
        /// "email" and "entreprise" default to "". A trainee is added only when one of its
        /// "contenus" entries has an applicationVrId equal to SeldeTroDesc.GetAppId(). Trainees
        /// with no "contenus" or only other applications are left out.
        /// </summary>
        public static void ExtractApprenants(System.Collections.Generic.Dictionary<string, object>[] tab)
        {
            //Clean liste
            mApprenants.Clear();
            
            foreach (Dictionary<string, System.Object> u in tab)
            {
                Apprenant apprenant = new Apprenant();

                apprenant.name = (string)u["lastName"];
                apprenant.firstName = (string)u["firstName"];                
                apprenant.idPerso = (string)u["idPerso"];
                apprenant.role = (string)(u.ContainsKey("role") ? u["role"] : "");
                apprenant.email = (string)(u.ContainsKey("email") ? u["email"] : "");
                apprenant.entreprise = (string)(u.ContainsKey("entreprise") ? u["entreprise"] : "");

                // Get all missions for this trainee follow by this training
                if (u.ContainsKey("contenus"))
                {
                    // "contenus" must be an object[] whose elements are dictionaries; the foreach
                    // casts each element.
                    foreach (Dictionary<string, System.Object> missionDic in (object[])u["contenus"])
                    {

                        string applicationVrId = (string)(missionDic.ContainsKey("applicationVrId") ? missionDic["applicationVrId"] : "");
                        // Only content for the running application counts, and its missions are
                        // merged into this trainee's mMissions keyed by privateId.
                        if (applicationVrId == SeldeTroDesc.GetAppId())
                        {

                            mApprenants.Add(apprenant);

                            if (missionDic.ContainsKey("missions"))
                            {
                                foreach (Dictionary<string, System.Object> dic in (object[])missionDic["missions"])
                                {
                                    string missionName = (string)dic["name"];
                                    // totalTime is converted to double and then turned into a
                                    // string with the current culture, so 12.5 can become "12,5"
                                    // under a culture that uses a decimal comma.
                                    string missionTime = System.Convert.ToDouble(dic["totalTime"]).ToString();
                                    string mId = (string)dic["privateId"];
                                    // The three try counters must be numeric-convertible. A
                                    // missing key throws KeyNotFoundException.
                                    int mNbTry = System.Convert.ToInt32(dic["nbTry"]);
                                    int mNbTryFor = System.Convert.ToInt32(dic["nbTryFormation"]);
                                    int mNbTryEval = System.Convert.ToInt32(dic["nbTryEvaluation"]);

                                    // For a duplicated privateId only the first entry is kept;
                                    // later ones are logged and skipped.
                                    if (!apprenant.mMissions.ContainsKey(mId))
                                    {
                                        Apprenant.Mission mission = new Apprenant.Mission(missionName, missionTime, mNbTry, mNbTryEval, mNbTryFor);
                                        apprenant.mMissions.Add(mId, mission);

                                    }
                                    else
                                    {
                                        Debug.LogError("Il y a un doublon de mission dans la liste renvoyée par le serveur. On ne prend en compte que la 1ere.");
                                    }
                                }
                            }
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// Reloads the coach's trainees with a GET that carries the apikey and "origin" in the
        /// query string. The list is emptied at once, so it stays empty while the request is
        /// pending and after any failure.
        /// </summary>
        public static void GetApprenants(System.Action<bool /*res*/, string /*err*/> cb = null)
        {
            mApprenants.Clear();
            
            // Needs a logged user for the token, and returns early without a request when there is
            // none.
            if (AUserIsLoged() == false)
            {
                Debug.LogError("Login: A user is already logged ! Logout before.");
                cb?.Invoke(false, "Login: A user is already logged ! Logout before.");
                return;
            }

            string url;

            Debug.LogWarning("URL= "+hostAPI + URI_GetApprenants);
            url = hostAPI + URI_GetApprenants+ "?apikey=" + UserLoged().token+"&origin=playerVr";
            RequestManagerUNet.GET(url, null,
                   req =>
                   {
                       if (String.IsNullOrEmpty(req.www.error))
                       {

                           Dictionary<string, System.Object> dic;
                           string error;
                           if (IsStatusOk(req.www.downloadHandler.text, out dic, out error) == true)
                            {
                                // Emptied again on success so the response alone decides the
                                // content, even if something added entries during the request.
                                mApprenants.Clear();

                                //If user is a coach retrieve all his apprenants Infos
                                if (dic.ContainsKey("apprenants") && dic["apprenants"].GetType() == typeof(Dictionary<string, System.Object>[]))
                                {
                                    // As in Login, only an exact Dictionary<string, object>[] is
                                    // extracted. A successful response without it leaves the list
                                    // empty but still reports success.
                                    ExtractApprenants((Dictionary<string, System.Object>[])(dic["apprenants"]));                                    
                                }

                                cb?.Invoke(true, "");
                            }
                            else
                            {
                                cb?.Invoke(false, error);                                
                            }

                           // The raw body is logged for both an ok and a failed status.
                           Debug.Log(req.www.downloadHandler.text);

                       }
                       else
                       {
                           Debug.LogError("WebService GetApprenants request error.\n" + req.www.url + "\n" + req.www.error);
                           cb?.Invoke(false, "Request error");
                       }

                   },
                   req =>
                   {

                   });
        }

        /// <summary>
        /// Fetches every application visible to the apikey and keeps the one whose "id" equals
        /// applicationID as mCurrentApplication, with its missions keyed by privateId. When no
        /// entry matches, the callback gets false and "Application inconue: " plus the id, and
        /// mCurrentApplication stays null.
        /// </summary>
        public static void GetInfosApplication(string applicationID, System.Action<bool /*res*/, string /*err*/> cb = null)
        {
            if (AUserIsLoged() == false)
            {
                Debug.LogError("Login: A user is already logged ! Logout before.");
                cb?.Invoke(false, "Login: A user is already logged ! Logout before.");
                return;
            }

            // Cleared before sending, so code that reads mCurrentApplication while the request is
            // pending sees null.
            mCurrentApplication = null;

            string url;
            Debug.LogWarning("URL= " + hostAPI + URI_GetInfosApplication);
            url = hostAPI + URI_GetInfosApplication + "?apikey=" + UserLoged().token;
            RequestManagerUNet.GET(url , null,
                   req =>
                   {
                       if (String.IsNullOrEmpty(req.www.error))
                       {
                           
                           Dictionary<string, System.Object> dic;
                           string error;
                           if (IsStatusOk(req.www.downloadHandler.text, out dic, out error) == true)
                           {

                               // "applications" must be present and be a dictionary array for the
                               // loop below to run.
                               Dictionary<string, object>[] appls = (Dictionary<string, object>[])dic["applications"];

                               mCurrentApplication = null;

                               foreach (Dictionary<string, System.Object> appDic in appls)
                                {
                                    string appId = (string)appDic["id"];

                                    // Only an exact string match counts. If several entries match,
                                    // each one replaces the previous, so the last wins.
                                    if(appId == applicationID)
                                    {
                                        ApplicationVR app = new ApplicationVR();
                                        app.id = appId;
                                        app.name = (string)appDic["name"];

                                        // An empty "missions" array skips the loop, so the
                                        // application is kept with no missions.
                                        if (((object[])appDic["missions"]).Length != 0)
                                        {
                                            foreach (Dictionary<string, System.Object> missionDic in (Dictionary<string, object>[])appDic["missions"])
                                            {

                                                ApplicationVR.Mission mission = new ApplicationVR.Mission();
                                                mission.id = (string)missionDic["privateId"];
                                                mission.name = (string)missionDic["name"];
                                                // "description" is optional and defaults to "";
                                                // "privateId" and "name" are required.
                                                mission.description = ( missionDic.ContainsKey("description") ? (string)missionDic["description"]:"" );

                                                // A repeated privateId keeps the first mission and
                                                // logs the repeat.
                                                if (app.mMissions.ContainsKey(mission.id) == false)
                                                {
                                                    app.mMissions.Add(mission.id, mission);
                                                }
                                                else
                                                {
                                                    Debug.LogError("Cette mission existe deja anormal !!!!!");
                                                }
                                            }
                                        }

                                        mCurrentApplication = app;
                                    }
                                }

                               // Success here depends only on a match having been found, e.g. an
                               // id absent from the list gives false even though the status was
                               // ok.
                               if (mCurrentApplication != null)
                               {
                                   cb?.Invoke(true, "");
                               }
                               else
                               {
                                   cb?.Invoke(false, "Application inconue: "+applicationID);
                               }
                           }
                           else
                           {
                               cb?.Invoke(false, error);
                           }

                           Debug.Log(req.www.downloadHandler.text);

                       }
                       else
                       {
                           Debug.LogError("WebService GetInfosApplications request error.\n" + req.www.url + "\n" + req.www.error);
                           cb?.Invoke(false, "Request error");
                       }

                   },
                   req =>
                   {

                   });
        }

        /// <summary>
        /// Returns true for every call; no request is sent.
        /// </summary>
        public static bool CanAccessToApplication()
        {
            return true;
        }

        /// <summary>
        /// Returns a new empty list on each call.
        /// </summary>
        public static System.Collections.Generic.List<string> GetApplicationsList()
        {
            return new System.Collections.Generic.List<string>();
        }

        /// <summary>
        /// Chains three requests. AddMission registers or updates the mission on the server,
        /// GetInfosApplication reloads the application so its mission map includes the mission, and
        /// SendStartMission opens it. The first failure hands its (false, err) to cb and stops the
        /// chain. Needs mCurrentApplication already loaded, because AddMission requires it.
        /// </summary>
        public static void SendStartMissionAndCreateIfNecessary(string missionId, string missionName, string missionDesc
            , MissionMode missionMode, System.Action<bool /*res*/, string /*err*/> cb = null)
        {
            if (AUserIsLoged() == false)
            {
                Debug.LogWarning("A user must be logged.");
                cb?.Invoke(false, "A user must be logged.");
                return;
            }
            
            // An unfinished mission only produces a log entry; the new start goes ahead and later
            // replaces mCurrentMission.
            if (mCurrentMission != null)
            {
                Debug.LogError("SendStartMission: A mission is not Terminated.");
            }

            AddMission(missionId, missionName, missionDesc, (res, err) =>
            {
                if (res)
                {
                    GetInfosApplication(SeldeTroDesc.GetAppId(), (res2, err2) =>
                    {
                        if (res2 == false)
                        {
                            cb?.Invoke(res2, err2);
                            return;
                        }

                        // Checked against the freshly reloaded map. A mission the server accepted
                        // but does not list for this application stops the chain here.
                        if (mCurrentApplication.mMissions.ContainsKey(missionId) == false)
                        {               
                            Debug.LogError("SendStartMission: Mission not exist.");
                            cb?.Invoke(false, "SendStartMission: Mission not exist.");
                            return;
                        }

                        SendStartMission(missionId, missionName, missionDesc, missionMode, (res3, err3) =>
                        {
                            if (res3)
                            {
                                cb?.Invoke(true, "");
                            }
                            else
                            {
                                cb?.Invoke(res3, err3);
                            }
                        });
                    });
                }
                else
                {
                    cb?.Invoke(res, err);
                }
            });

        }

        /// <summary>
        /// Starts a mission run on the server for the selected trainee or the logged user. The
        /// mission id must already be a key of mCurrentApplication.mMissions. Local trainee
        /// counters change before the request, so they stay incremented even if the server then
        /// refuses. On success the response's "passage" value becomes part of a new
        /// mCurrentMission.
        /// </summary>
        private static void SendStartMission(string missionId, string missionName, string missionDesc
            , MissionMode missionMode, System.Action<bool /*res*/, string /*err*/> cb = null)
        {
            if (AUserIsLoged() == false)
            {
                Debug.LogError("A user must be logged.");
                cb?.Invoke(false, "A user must be logged.");
                return;
            }

            if (mCurrentMission != null)
            {
                Debug.LogWarning("SendStartMission: A mission is not Terminated.");
            }

            // Reads mCurrentApplication without a null check, so callers must have loaded it
            // first; SendStartMissionAndCreateIfNecessary does.
            if (mCurrentApplication.mMissions.ContainsKey(missionId) == false)
            {
                Debug.LogError("SendStartMission: Mission not exist.");
                cb?.Invoke(false, "SendStartMission: Mission not exist.");
                return;
            }

            // Example: a trainee at nbTry 2 starting in Formation mode goes to nbTry 3 and gains
            // one nbTryFormation. Evaluation raises nbTryEvaluation instead, and any other mode
            // raises only nbTry.
            if (mSelectedApprenant != null)
            {
                //If current mission start don't exist, create it
                if (mSelectedApprenant.mMissions.ContainsKey(missionId) == false)
                {
                    // A mission the trainee has never played gets a local entry so the counters
                    // below have something to increment.
                    mSelectedApprenant.mMissions.Add(missionId, new Apprenant.Mission(missionId));
                }

                //Incremente local apprenant to keep synacro
                mSelectedApprenant.mMissions[missionId].nbTry++;

                if (missionMode == MissionMode.Formation)
                {
                    mSelectedApprenant.mMissions[missionId].nbTryFormation++; ;
                }
                else if (missionMode == MissionMode.Evaluation)
                {
                    mSelectedApprenant.mMissions[missionId].nbTryEvaluation++; ;
                }
            }

            // Send Start Mission
            string url;
            WWWForm form = new WWWForm();
            form.AddField("apikey", UserLoged().token);
            form.AddField("application", mCurrentApplication.id);
            form.AddField("mission", missionId);            
            // The run is recorded for the selected trainee when there is one, otherwise for the
            // logged user.
            form.AddField("userIdPerso", ( mSelectedApprenant != null ? mSelectedApprenant.idPerso : mLoggedUser.idPerso ));
            // The mode is sent as its enum member name, e.g. "Formation".
            form.AddField("mode", missionMode.ToString());            

            Debug.LogWarning("URL= " + hostAPI + URI_StartMission);
            url = hostAPI + URI_StartMission;
            RequestManagerUNet.POST(url, form, null,
                   req =>
                   {
                       if (String.IsNullOrEmpty(req.www.error))
                       {
                           Dictionary<string, System.Object> dic;
                           string error;
                            if (IsStatusOk(req.www.downloadHandler.text, out dic, out error) == true)
                           {
                               // "passage" is read directly, so a successful response must contain
                               // that key. The Mission built from it supplies the tokenPassage
                               // that later end and event requests send to identify this run.
                               string passage = dic["passage"]?.ToString();

                               mCurrentMission = new Mission(missionName, missionId, missionDesc, passage);
                               // Every accepted start is also kept in the history list, and the
                               // same instance becomes mCurrentMission.
                               mAllMissionStats.Add(mCurrentMission);
                               cb?.Invoke(true, "");
                           }
                           else
                           {
                               cb?.Invoke(false, error);
                           }

                           Debug.Log(req.www.downloadHandler.text);

                       }
                       else
                       {
                           Debug.LogError("WebService StartMission request error.\n" + req.www.url + "\n" + req.www.error);
                           cb?.Invoke(false, "Request error");
                       }

                   },
                   req =>
                   {

                   });
        }

        /// <summary>
        /// Closes the current run on the server with its tokenPassage, success flag and score.
        /// "time" is sent only when positive, so 0 or a negative value omits it. "comment" is sent
        /// whenever it is not null, an empty string included. Needs a started mission; without one
        /// it fails before any request.
        /// </summary>
        public static void SendEndMission(bool success, float score, float time, string comment, System.Action<bool /*res*/, string /*err*/> cb = null)
        {
            if (AUserIsLoged() == false)
            {
                Debug.LogError("A user must be logged.");
                cb?.Invoke(false, "A user must be logged.");
                return;
            }

            if (mCurrentMission == null)
            {
                Debug.LogError("SendEndMission: No mission started.");
                cb?.Invoke(false, "A user must be logged.");
                return;
            }

            string url;
            WWWForm form = new WWWForm();
            form.AddField("apikey", UserLoged().token);
            form.AddField("tokenPassage", mCurrentMission.tokenPassage);
            // bool.ToString sends "True" or "False" with a capital letter.
            form.AddField("success", success.ToString());
            // Formatted with InvariantCulture, so a score of 3.5 is sent as "3.5" whatever the
            // device culture.
            form.AddField("score", score.ToString(CultureInfo.InvariantCulture));

            if (time > 0.0f)
            {
                form.AddField("time", time.ToString(CultureInfo.InvariantCulture));
            }
            if (comment != null)
            {
                form.AddField("comment", comment);
            }
            
            Debug.LogWarning("URL= " + hostAPI + URI_EndMission);
            url = hostAPI + URI_EndMission;
            RequestManagerUNet.POST(url, form, null,
                   req =>
                   {
                       if (String.IsNullOrEmpty(req.www.error))
                       {
                           Dictionary<string, System.Object> dic;
                           string error;
                           if (IsStatusOk(req.www.downloadHandler.text, out dic, out error) == true)
                           {

                               cb?.Invoke(true, "");
                           }
                           else
                           {
                               cb?.Invoke(false, error);
                           }

                           Debug.Log(req.www.downloadHandler.text);

                       }
                       else
                       {
                           Debug.LogError("WebService StartMission request error.\n" + req.www.url + "\n" + req.www.error);
                           cb?.Invoke(false, "Request error");
                       }

                   },
                   req =>
                   {

                   });
            // Runs as soon as POST returns and does not depend on the server's answer. The local
            // mission is always terminated and cleared here, so a new start can follow at once,
            // even when the end request later fails.
            mCurrentMission.Terminate();
            mCurrentMission = null;
        }

        /// <summary>
        /// Registers one mission with the add-or-update endpoint for mCurrentApplication. Needs a
        /// logged user and a loaded application. The callback reports only the status check; the
        /// local mission map is not changed, so a GetInfosApplication reload is needed to see the
        /// mission.
        /// </summary>
        public static void AddMission(string missionId, string name, string description, System.Action<bool /*res*/, string /*err*/> cb = null)
        {
            if (AUserIsLoged() == false)
            {
                Debug.LogError("A user must be logged.");
                cb?.Invoke(false, "A user must be logged.");
                return;
            }

            if (mCurrentApplication == null)
            {
                Debug.LogError("No current Application");
                cb?.Invoke(false, "No current Application");
                return;
            }
            
            string url;
            WWWForm form = new WWWForm();
            form.AddField("apikey", UserLoged().token);
            form.AddField("application", mCurrentApplication.id);
            // Indexed field names describe a one-element "missions" array in form encoding, e.g.
            // missions[0][privateId]=M1.
            form.AddField("missions[0][privateId]", missionId);
            form.AddField("missions[0][name]", name);
            // The description goes in a top-level "description" field, not inside missions[0], and
            // only when it is not null.
            if(description!=null)
            {
                form.AddField("description", description);
            }
            
            Debug.LogWarning("URL= " + hostAPI + URI_AddOrUpdateMissions);
            url = hostAPI + URI_AddOrUpdateMissions;
            RequestManagerUNet.POST(url, form, null,
                   req =>
                   {
                       if (String.IsNullOrEmpty(req.www.error))
                       {
                           Dictionary<string, System.Object> dic;
                           string error;
                           if (IsStatusOk(req.www.downloadHandler.text, out dic, out error) == true)
                           {
                               
                               cb?.Invoke(true, "");
                           }
                           else
                           {
                               cb?.Invoke(false, error);
                           }

                           Debug.Log(req.www.downloadHandler.text);

                       }
                       else
                       {
                           Debug.LogError("WebService GetInfosApplications request error.\n" + req.www.url + "\n" + req.www.error);
                           cb?.Invoke(false, "Request error");
                       }

                   },
                   req =>
                   {

                   });
        }

        /// <summary>
        /// A state is sent with time fixed at 0 and carries a success flag and an evaluation mode;
        /// all checks and sending happen in SendStateOrEventOrChoice.
        /// </summary>
        public static void SendState<T>(string titre, string description, bool succes, T value, eTypeResult typeResult, eModeEvaluationResult modeEvaluation
            , float limit = 0.0f, string remarks = "", System.Action<bool /*res*/, string /*err*/> cb = null)
        {
            SendStateOrEventOrChoice<T>(eSendType.State, 0.0f, titre, description, succes, value
                , typeResult, modeEvaluation
                , limit, remarks, cb);
        }

        /// <summary>
        /// Like SendState, but timeInSeconds is passed on and sent as the "time" field.
        /// </summary>
        public static void SendEvent<T>(float timeInSeconds, string titre, string description, bool succes, T value, eTypeResult typeResult, eModeEvaluationResult modeEvaluation
            , float limit = 0.0f, string remarks = "", System.Action<bool /*res*/, string /*err*/> cb = null)
        {
            SendStateOrEventOrChoice<T>(eSendType.Event, timeInSeconds, titre, description, succes, value
                , typeResult, modeEvaluation
                , limit, remarks, cb);
        }

        /// <summary>
        /// Fixes success to true, the type to String, the mode to ASCendant and the limit to 0. The
        /// Choice branch below sends neither success nor mode_eval, so those fixed values reach
        /// only the local Mission record.
        /// </summary>
        public static void SendChoice(string titre, string description, string value
            , string remarks = "", System.Action<bool /*res*/, string /*err*/> cb = null)
        {
            SendStateOrEventOrChoice<string>(eSendType.Choice, 0.0f, titre, description, true, value
                , eTypeResult.String, eModeEvaluationResult.ASCendant
                , 0.0f, remarks, cb);
        }

        /// <summary>
        /// Common path for states, events and choices. It checks the runtime type of value against
        /// typeResult, requires a current mission, and requires a non-zero limit for the rate type.
        /// It then records the data on mCurrentMission and posts the fields to URI_SendEvent. A
        /// failed check calls cb with false and sends nothing.
        /// </summary>
        private static void SendStateOrEventOrChoice<T>(eSendType sendType, float timeInSeconds, string titre, string description, bool succes, T value, eTypeResult typeResult, eModeEvaluationResult modeEvaluation
            , float limit = 0.0f, string remarks = "", System.Action<bool /*res*/, string /*err*/> cb = null)
        {
            // Check that T is comptible withe the given type result eTypeResult
            bool bGenericok = false;
            // Tests value's runtime type, not T, and int and float are the only numeric types
            // accepted: e.g. a double 0.5 with Percent is rejected, while a float 0.5f passes. A
            // typeResult with no case here leaves bGenericok false and is rejected.
            switch (typeResult)
            {
                case eTypeResult.Value:
                    bGenericok = (value.GetType() == typeof(float) || value.GetType() == typeof(int) );
                    break;
                case eTypeResult.Time:
                    bGenericok = (value.GetType() == typeof(float) || value.GetType() == typeof(int));
                    break;
                case eTypeResult.String:
                    bGenericok = (value.GetType() == typeof(string) );
                    break;
                case eTypeResult.RateCalculatedByValueDivideByLimit:
                    bGenericok = (value.GetType() == typeof(float) );
                    break;
                case eTypeResult.Percent:
                    bGenericok = (value.GetType() == typeof(float) );
                    break;
                case eTypeResult.Bool:
                    bGenericok = (value.GetType() == typeof(bool) );
                    break;
                case eTypeResult.NoValue:
                    bGenericok = true;
                    break;               
            }
            if(bGenericok == false)
            {
                Debug.LogError("SendState/Event: Bad generic Type.");
                cb?.Invoke(false, "SendState/Event: Bad generic Type.");
                return;  
            }

            //Verifie That a mission hase been Starteded
            if (mCurrentMission == null)
            {
                Debug.LogError("SendState/Event: No mission started.");
                cb?.Invoke(false, "SendState/Event: No mission started.");
                return;
            }

            //if All checks are ok, send Data
            if (typeResult == eTypeResult.RateCalculatedByValueDivideByLimit )
            {
                if (limit == 0.0f)
                {
                    Debug.LogError("SendState/Event: Limit can not be 0");
                    cb?.Invoke(false, "SendState/Event: Limit can not be 0");
                    return;
                }
            }

            //Send to currentMission
            mCurrentMission
                .SendDataStateOrEvent<T>(sendType, timeInSeconds
                , titre, description, succes
                , value, typeResult
                , modeEvaluation, limit
                , remarks);

            //Prepare URL PARAMS
            Dictionary<string, string> dic = new Dictionary<string, string>();
                        
            dic.Add("apikey", UserLoged().token);
            dic.Add("tokenPassage", mCurrentMission.tokenPassage);            
            dic.Add("name", titre);
            dic.Add("type", sendType.ToString() );
            // Invariant formatting sends 0.75f as "0.75" and true as "True". For a null reference
            // value Convert.ToString gives "".
            dic.Add("value", Convert.ToString(value, CultureInfo.InvariantCulture));
            dic.Add("type_result", typeResult.ToString());
            dic.Add("description", description);
            dic.Add("comment", remarks);
            if (typeResult == eTypeResult.RateCalculatedByValueDivideByLimit)
            {
                dic.Add("score_limit", limit.ToString(CultureInfo.InvariantCulture));
            }

            // State adds success and mode_eval, Event adds the same plus time, and Choice adds
            // nothing more.
            switch (sendType)
            {
                case eSendType.State:                    
                    dic.Add("success", succes.ToString());
                    dic.Add("mode_eval", modeEvaluation.ToString());
                    break;
                case eSendType.Event:
                    dic.Add("success", succes.ToString());
                    dic.Add("mode_eval", modeEvaluation.ToString());
                    dic.Add("time", timeInSeconds.ToString(CultureInfo.InvariantCulture));
                    break;
                case eSendType.Choice:
                    break;
            }

            WWWForm form = new WWWForm();
            string log = "";
            foreach (KeyValuePair<string,string> tmp in dic)
            {
                form.AddField(tmp.Key, tmp.Value);
                // The log text shows every field except the apikey, which is masked as "***".
                log += tmp.Key+" : "+(tmp.Key == "apikey" ? "***" : tmp.Value) + "\n";
            }

            Debug.LogWarning("URL= " + hostAPI + URI_SendEvent + "\nParams:\n"+log);

            string url = hostAPI + URI_SendEvent;
            RequestManagerUNet.POST(url, form, null,
                   req =>
                   {
                       if (String.IsNullOrEmpty(req.www.error))
                       {
                           Dictionary<string, System.Object> resDic;
                           string error;
                           if (IsStatusOk(req.www.downloadHandler.text, out resDic, out error) == true)
                           {

                               cb?.Invoke(true, "");
                           }
                           else
                           {
                               cb?.Invoke(false, error);
                           }

                           Debug.Log(req.www.downloadHandler.text);

                       }
                       else
                       {
                           Debug.LogError("WebService SendEvent request error.\n" + req.www.url + "\n" + req.www.error);
                           cb?.Invoke(false, "Request error");
                       }

                   },
                   req =>
                   {

                   });
        }

        /// <summary>
        /// Asks the server to validate a skill for the given user id. A logged user and a started
        /// mission are both required before sending, although the request itself carries only
        /// apikey, userIdPerso and skill.
        /// </summary>
        public static void ValidSkill(string userIdPerso, string skill, System.Action<bool /*res*/, string /*err*/> cb = null)
        {
            if (AUserIsLoged() == false)
            {
                Debug.LogError("A user must be logged.");
                cb?.Invoke(false, "A user must be logged.");
                return;
            }

            if (mCurrentMission == null)
            {
                Debug.LogError("SendEndMission: No mission started.");
                cb?.Invoke(false, "A user must be logged.");
                return;
            }

            string url;
            WWWForm form = new WWWForm();
            form.AddField("apikey", UserLoged().token);
            form.AddField("userIdPerso", userIdPerso);
            form.AddField("skill", skill);

            Debug.LogWarning("URL= " + hostAPI + URI_ValidateSkill);
            url = hostAPI + URI_ValidateSkill;
            RequestManagerUNet.POST(url, form, null,
                   req =>
                   {
                       if (String.IsNullOrEmpty(req.www.error))
                       {
                           Dictionary<string, System.Object> dic;
                           string error;
                           if (IsStatusOk(req.www.downloadHandler.text, out dic, out error) == true)
                           {

                               cb?.Invoke(true, "");
                           }
                           else
                           {
                               cb?.Invoke(false, error);
                           }

                           Debug.Log(req.www.downloadHandler.text);

                       }
                       else
                       {
                           Debug.LogError("WebService ValidSkill request error.\n" + req.www.url + "\n" + req.www.error);
                           cb?.Invoke(false, "Request error");
                       }

                   },
                   req =>
                   {

                   });
        }

        /// <summary>
        /// Checks only the status of the skill-tree response; nothing from the body is kept, and
        /// success calls cb with "". There is no login check, so a logged user is required because
        /// UserLoged().token is read directly.
        /// </summary>
        public static void GetPlatformSkills(System.Action<bool /*res*/, string /*err*/> cb = null)
        {
            string url;

            Debug.LogWarning("URL= " + hostAPI + URI_GetSkill);
            url = hostAPI + URI_GetSkill + "?apikey=" + UserLoged().token;
            RequestManagerUNet.GET(url, null,
                   req =>
                   {
                       if (String.IsNullOrEmpty(req.www.error))
                       {

                           Dictionary<string, System.Object> dic;
                           string error;
                           if (IsStatusOk(req.www.downloadHandler.text, out dic, out error))
                           {
                               cb?.Invoke(true, "");
                           }
                           else
                           {
                               cb?.Invoke(false, error);
                           }

                           Debug.Log(req.www.downloadHandler.text);

                       }
                       else
                       {
                           Debug.LogError("WebService GetSkill request error.\n" + req.www.url + "\n" + req.www.error);
                           cb?.Invoke(false, "Request error");
                       }

                   },
                   req =>
                   {

                   });
        }

        /// <summary>
        /// Asks for a statistics page address for the given user. On success the second callback
        /// argument carries the "redirectUrl" value rather than an error text, and it is null when
        /// the entry is null. Like GetPlatformSkills it reads UserLoged().token without a check, so
        /// a logged user is required.
        /// </summary>
        public static void GetUrlGoToStats(string userIdPerso, System.Action<bool /*res*/, string /*err*/> cb = null)
        {
            string url;

            Debug.LogWarning("URL= " + hostAPI + URI_GoToStats);
            // userIdPerso and the token are concatenated into the query string as they are.
            url = hostAPI + URI_GoToStats + "?userIdPerso=" + userIdPerso + "&"+"apikey=" + UserLoged().token;
            RequestManagerUNet.GET(url, null,
                   req =>
                   {
                       if (String.IsNullOrEmpty(req.www.error))
                       {
                           
                           Dictionary<string, System.Object> dic;
                           string error;
                           if (IsStatusOk(req.www.downloadHandler.text, out dic, out error) == true)
                           {
                               string redirectUrl = dic["redirectUrl"]?.ToString();
                               cb?.Invoke(true, redirectUrl);
                           }
                           else
                           {
                               cb?.Invoke(false, error);
                           }

                           Debug.Log(req.www.downloadHandler.text);

                       }
                       else
                       {
                           Debug.LogError("WebService GetUrlGoToStats request error.\n" + req.www.url + "\n" + req.www.error);
                           cb?.Invoke(false, "Request error");
                       }

                   },
                   req =>
                   {

                   });
        }

    }
}
