/*
 * Holds a learner's profile fields and per-mission attempt counters, kept as nested Mission
 * entries keyed by string in mMissions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SeldeTro.nWebservice
{
    public class Apprenant
    {
        /// <summary>
        /// Starts empty rather than null, so callers can add or look up missions without a null
        /// check.
        /// </summary>
        public Dictionary<string, Mission> mMissions = new Dictionary<string, Mission>();
        public string idPerso;
        public string name;
        public string firstName;
        public string role;
        public string email;
        public string entreprise;
        public string totalTime;
        public string lastTry;

        public int nbTry;

        public class Mission
        {
            /// <summary>
            /// Starts a mission with no recorded time and all three try counts at zero.
            /// </summary>
            public Mission(string _name)
            {
                name = _name;
                totalTime = "";
                nbTry = 0;
                nbTryEvaluation = 0;
                nbTryFormation = 0;
            }

            /// <summary>
            /// Takes the evaluation count before the formation count, unlike the field order below,
            /// so swapped arguments compile silently.
            /// </summary>
            public Mission(
                string _name,
                string _totalTime,
                int _nbTry,
                int _nbTryEvaluation,
                int _nbTryFormation)
            {
                name = _name;
                totalTime = _totalTime;
                nbTry = _nbTry;
                nbTryEvaluation = _nbTryEvaluation;
                nbTryFormation = _nbTryFormation;
            }

            public string name;
            public string totalTime;

            public int nbTry;
            public int nbTryFormation;
            public int nbTryEvaluation;
        }
    }
}
