/*
 * Static facade that game code calls to log in and to report missions, events, states, choices and
 * validated skills to the platform through Webservice. The logged user, the selected apprenant and
 * AUserIsLoged come from the statically imported Webservice members. The reporting calls that
 * check AUserIsLoged answer the callback at once when nobody is logged and skip Webservice;
 * otherwise they forward the same callback to the matching Webservice call. Login relays every
 * result to onLoginCallback and, on success, raises the user and apprenant events before the
 * caller's callback.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using SeldeTro.nWebservice;

using static SeldeTro.nWebservice.Webservice;

namespace SeldeTro
{
    public class ReportingManager
    {
        public class OnLoginCallbackEvent : UnityEvent<bool, string, string, string> {}
        public class OnUserSetLoggedEvent : UnityEvent<User> { }
        public static OnLoginCallbackEvent onLoginCallback = new OnLoginCallbackEvent();
        public static OnUserSetLoggedEvent onUserSetLogged = new OnUserSetLoggedEvent();
        public static UnityEvent onUserLoggedApprenantsUpdated = new UnityEvent();

        public static void LoggedUserApprenantsUpdated()
        {
            onUserLoggedApprenantsUpdated?.Invoke();
        }

        /// <summary>
        /// Replaces the shared logged user and notifies onUserSetLogged listeners with the new
        /// instance.
        /// </summary>
        public static void SetLoggedUser(string idPerso, string password, string role, string apikey)
        {
            mLoggedUser = new User(idPerso, password, apikey, role);
            onUserSetLogged?.Invoke(mLoggedUser);
        }




        public static void Login(string username, string password, Action<bool, string> cb = null)
        {
            // The app id comes from SeldeTroDesc.GetAppId, which is null until a SeldeTroDesc has
            // started.
            Webservice.Login(username, password, SeldeTroDesc.GetAppId(), (_res, _err, _login, _password) =>
            {
                onLoginCallback?.Invoke(_res, _err, _login, _password);

                // Only on success are the logged-user and apprenant events raised, with whatever
                // user Webservice now holds. The caller's cb runs last in both cases, with the
                // result and the error text.
                if (_res == true)
                {
                    onUserSetLogged?.Invoke(mLoggedUser);
                    LoggedUserApprenantsUpdated();
                }

                cb?.Invoke(_res, _err);
            });
        }

        public static void Logout(Action<bool, string> cb = null)
        {
            Webservice.Logout(cb);
        }

        public static bool IsUserLogged()
        {
            return mLoggedUser != null;
        }

        public static User GetUserLogged()
        {
            return mLoggedUser;
        }

        public static void StartMission(string missionId, string missionName, string missionDesc, string missionMode, Action<bool, string> cb = null)
        {
            // Enum.TryParse is case-sensitive here and also accepts numeric strings. If parsing
            // fails, only an error is logged and cb is never invoked.
            if(Enum.TryParse(missionMode, out MissionMode mm))
            {
                StartMission(missionId, missionName, missionDesc, mm, cb);
            }
            else
            {
                Debug.LogError("StartMission: MisionMode not compatible: " + missionMode);
            }
        }

        public static void StartMission(string missionId, string missionName, string missionDesc, MissionMode missionMode, Action<bool, string> cb = null)
        {
            if (AUserIsLoged() == false)
            {
                cb?.Invoke(false, "Pas de user loggué");
                return;
            }

            Webservice.SendStartMissionAndCreateIfNecessary(missionId, missionName, missionDesc, missionMode, cb);
        }



        public static void EndMission(bool success, float score, float time, string comment, Action<bool, string> cb = null)
        {
            if (AUserIsLoged() == false)
            {
                cb?.Invoke(true, "Pas de user loggué");
                return;
            }

            Webservice.SendEndMission(success, score, time, comment, cb);
        }




        public static void ReportEvent(float timeSec, string titre, string desc, bool isSuccess, string value, System.Action<bool, string> cb = null)
        {
            if (AUserIsLoged() == false)
            {
                cb?.Invoke(true, "Pas de user loggué");
                return;
            }

            // Events and states are always sent as String-typed results with the ASCendant
            // evaluation mode, 0 and an empty string for the remaining arguments.
            Webservice.SendEvent(timeSec, titre, desc, isSuccess, value, eTypeResult.String,eModeEvaluationResult.ASCendant, 0, "", cb);
        }

        public static void ReportState(string titre, string desc, bool isSuccess, string value, System.Action<bool, string> cb = null)
        {
            if (AUserIsLoged() == false)
            {
                cb?.Invoke(true, "Pas de user loggué");
                return;
            }

            Webservice.SendState(titre, desc, isSuccess, value, eTypeResult.String,eModeEvaluationResult.ASCendant, 0, "", cb);
        }

        public static void ReportChoice(string titre, string desc, string value, System.Action<bool, string> cb = null)
        {
            if (AUserIsLoged() == false)
            {
                cb?.Invoke(true, "Pas de user loggué");
                return;
            }

            Webservice.SendChoice(titre, desc, value, "", cb);
        }

        /// <summary>
        /// Targets the selected apprenant and falls back to the logged user. Unlike the overload
        /// below, it does not check AUserIsLoged.
        /// </summary>
        public static void ValidSkill(string skillId, Action<bool, string> cb = null)
        {
            ValidSkillCurrentApprenant(skillId, true, cb);
        }
        public static void ValidSkill(string userIdPerso, string skillId, Action<bool, string> cb = null)
        {
            if (AUserIsLoged() == false)
            {
                cb?.Invoke(true, "Pas de user loggué");
                return;
            }
            Webservice.ValidSkill( userIdPerso, skillId, cb);
        }

        public static void ValidSkillCurrentLoggedUser(string skillId, Action<bool, string> cb = null)
        {
            if(mLoggedUser != null)
                Webservice.ValidSkill(mLoggedUser.idPerso, skillId, cb);
            else
                Debug.LogError("No user logged !");
        }

        /// <summary>
        /// When no apprenant is selected and the fallback is disabled, or no user is logged either,
        /// only an error is logged and cb is never called.
        /// </summary>
        public static void ValidSkillCurrentApprenant(string skillId, bool useCurrentLoggedUserIfNoApprenantSelected = true , Action<bool, string> cb = null)
        {            
            if(mSelectedApprenant != null)
                Webservice.ValidSkill(mSelectedApprenant.idPerso, skillId, cb);
            else
            {
                if (useCurrentLoggedUserIfNoApprenantSelected)
                    ValidSkillCurrentLoggedUser(skillId, cb);
                else
                    Debug.LogError("No Apprenant defined !");
            }
        }
    }

}
