/*
 * A timed event item holding a typed value plus the same success, result type, evaluation mode and
 * limit fields as DataState, all set once by the constructor.
 */
using System;
using UnityEngine;

namespace SeldeTro.nWebservice
{
    public class DataEvent<T> : DataBase
    {
        private T value;

        /// <summary>
        /// Only this type carries a time; the state and choice items have none.
        /// </summary>
        private float timeInSeconds;

        //From DataState
        private bool succes;
        private eTypeResult typeResult;
        private eModeEvaluationResult modeEvaluation;
        private float limit;

        public DataEvent(float _timeInSeconds, string _id, string _description, bool _succes, T _value,
            eTypeResult _typeResult, eModeEvaluationResult _modeEvaluation, float _limit, string _remarks) :
            base(eSendType.Event, _id, _description, _remarks)
        {
            value = _value;

            timeInSeconds = _timeInSeconds;
            succes = _succes;
            typeResult = _typeResult;
            modeEvaluation = _modeEvaluation;
            limit = _limit;
        }

        public override T1 GetValue<T1>()
        {
            try
            {
                // Unboxing needs T1 to match T exactly (or be object): DataEvent<int> read as
                // float logs and returns 0f.
                return (T1) (object) value;
            }
            catch (Exception e)
            {
                Debug.LogError("Error of generic type: " + e);
                return default(T1);
            }
        }
    }
}
