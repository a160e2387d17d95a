/*
 * A choice item whose value is always kept as a string.
 */
using System;
using UnityEngine;

namespace SeldeTro.nWebservice
{
    public class DataChoice : DataBase
    {
        private string value;

        public DataChoice(string _id, string _description, string _value, string _remarks) :
            base(eSendType.Choice, _id, _description, _remarks)
        {
            value = _value;
        }

        public override T GetValue<T>()
        {
            try
            {
                // Succeeds only for T of string or object; GetValue<int> on "5" throws, is caught,
                // logs, and returns 0 rather than parsing.
                return (T) (object) value;
            }
            catch (Exception e)
            {
                Debug.LogError("Error of generic type: " + e);
                return default(T);
            }
        }
    }
}
