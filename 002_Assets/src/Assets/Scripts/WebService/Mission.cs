/*
 * Collects data items for one mission run: it starts in Started state, each send call builds a
 * DataState, DataEvent or DataChoice and appends it to datas, and Terminate marks it Terminated.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SeldeTro.nWebservice
{
    public class Mission
    {
        public eState state;
        public string name;
        public string id;
        public string desc;
        public string tokenPassage;
        /// <summary>
        /// Items keep send order; nothing here removes entries.
        /// </summary>
        public List<DataBase> datas = new List<DataBase>();

        public Mission(string _name, string _id, string _desc, string _tokenPassage)
        {
            state = eState.Started;

            name = _name;
            desc = _desc;
            id = _id;
            tokenPassage = _tokenPassage;
        }

        public void Terminate()
        {
            // Only changes state; later send calls still append to datas.
            state = eState.Terminated;
        }

        //Can be use public because it's a main function
        public void SendDataStateOrEvent<T>(eSendType sendType, float timeInSeconds, string id, string description,
            bool succes, T value, eTypeResult typeResult, eModeEvaluationResult modeEvaluation, float limit = 0,
            string remarks = "")
        {
            // Stays null for an unknown send type, so that case logs and adds nothing.
            DataBase newData = null;
            switch (sendType)
            {
                case eSendType.State:
                    newData = new DataState<T>(id, description, succes, value, typeResult, modeEvaluation, limit,
                        remarks);
                    break;
                // Only the event branch uses timeInSeconds; the state branch ignores it.
                case eSendType.Event:
                    newData = new DataEvent<T>(timeInSeconds, id, description, succes, value, typeResult, modeEvaluation,
                        limit, remarks);
                    break;

                // Choice drops time, success, result type, mode and limit, keeping only
                // value.ToString(); a null reference value throws here uncaught.
                case eSendType.Choice:
                    newData = new DataChoice(id, description, value.ToString(), remarks);
                    break;

                default:
                    Debug.LogError("SendDataStateOrEvent : SendType not supported");
                    break;
            }

            if (newData != null)
            {
                datas.Add(newData);
            }
        }

        //Can be use public because it's a main function
        public void SendDataChoice(string id, string description, string value, string remarks)
        {
            DataBase newData = null;
            // value.ToString() on a string returns the same text; a null value throws before
            // anything is added.
            newData = new DataChoice(id, description, value.ToString(), remarks);
            datas.Add(newData);
        }

        public enum eState
        {
            Started,
            Terminated
        }
    }
}
