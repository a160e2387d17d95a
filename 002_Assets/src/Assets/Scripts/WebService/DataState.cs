/*
 * An untimed state item holding a typed value with its success flag, result type, evaluation mode
 * and limit, fixed at construction.
 */
using System;
using UnityEngine;

namespace SeldeTro.nWebservice
{
    public class DataState<T> : DataBase
    {
        private T value;
        private bool succes;
        private eTypeResult typeResult;
        private eModeEvaluationResult modeEvaluation;
        private float limit;

        public DataState(string _id, string _description, bool _succes, T _value, eTypeResult _typeResult,
            eModeEvaluationResult _modeEvaluation, float _limit, string _remarks) :
            base(eSendType.State, _id, _description, _remarks)
        {
            value = _value;
            succes = _succes;
            typeResult = _typeResult;
            modeEvaluation = _modeEvaluation;
            limit = _limit;
        }

        public override T1 GetValue<T1>()
        {
            try
            {
                // The cast goes through object, so a mismatched T1 throws InvalidCastException,
                // which is caught and logged, returning default, such as null for string.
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
