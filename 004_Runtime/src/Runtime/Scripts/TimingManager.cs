using System;
using System.Collections.Generic;
using UnityEngine;

namespace Torbebex.Falcon.RUNTIME
{
    public class TimingManager
    {
        public class item
        {
            public string mId;                   // ID unique de Timer pour un classement arborescent. ex: "GameInit.LoadScene.Step1"
            public long mStartTicks;             // Current time in ticks
            public long mEndTicks;

            // attention, Ticks (10 000ème de millisecondes) en dizaine de milliards. non convertible en float directement

            public item(string id)
            {
                mId = id;
                Init();
            }

            // A appeler juste avant qu'un chronométrage soit sensé intervenir afin d'inclure uniquement ce que l'on souhaite calculer
            public void Init()
            {
                mStartTicks = System.DateTime.Now.Ticks;
                mEndTicks = mStartTicks; // au cas où on affiche le résultat avant l'appel de End()
            }

            // A appeler lorsque le processus chonométré est fini
            public void End()
            {
                mEndTicks = System.DateTime.Now.Ticks;
                Debug.Log("TimingManager: Timer " + mId + "    duration --> " + ComputeDurationInSec().ToString());
            }

            // Retourne la durée en SECONDES entre le Init() et le End()
            public float ComputeDurationInSec()
            {
                float TicksToSeconds = 10000000f;
                return (mEndTicks - mStartTicks) / TicksToSeconds;
            }
        }

        public static Dictionary<string, item> mTimers = new Dictionary<string, item>();

        /// <summary> creation ou initialisation (Init) d'un Timer s'il exsite déjà</summary>
        public static void StartTimer(string id)
        {
            if (mTimers.ContainsKey(id) == false)
            { // la key du timer n'existe pas, on la crée
              mTimers.Add(id, new item(id));
            }
            else
            {
                mTimers[id].Init();
            }
        }

        /// <summary> End d'un Timer</summary>
        public static void StopTimer(string id)
        {
            if (mTimers.ContainsKey(id) == false)
            { // la key du timer n'existe pas
                Debug.LogError("TimingManager - Timer Key not exist : " + id);
            }
            else
            {
                mTimers[id].End();
            }
        }
    }
}
