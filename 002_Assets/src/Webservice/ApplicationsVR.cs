/*
 * Plain data holder for an application's id and name and its missions, kept in a dictionary with
 * string keys. Each mission carries a name, id and description.
 */
using System.Collections.Generic;
using UnityEngine;


namespace SeldeTro
{
    namespace nWebservice
    {
        public class ApplicationVR
        {
            public string id;
            public string name;
            public Dictionary<string, Mission> mMissions = new Dictionary<string, Mission>();
            public class Mission
            {
                public string name;
                public string id;
                public string description;
            }        
        }

        
    }
}
