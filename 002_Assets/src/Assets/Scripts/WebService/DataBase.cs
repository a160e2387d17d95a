/*
 * Abstract base for recorded data items, storing send type, id, description and remarks that only
 * this class can read; subclasses supply the value through GetValue.
 */
using UnityEngine;

namespace SeldeTro.nWebservice
{
    public abstract class DataBase
    {
        private eSendType sendType;
        private string id;
        private string description;
        private string remarks = "";

        public abstract T GetValue<T>();

        public DataBase(eSendType _sendType, string _id, string _description, string _remarks)
        {
            sendType = _sendType;
            id = _id;
            description = _description;
            remarks = _remarks;
        }
    }
}
