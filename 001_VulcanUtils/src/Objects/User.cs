using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Vulcan.Objects;

namespace Vulcan.Objects.User
{
    [Serializable]
    public class Class
    {
        public string id;
        public string name;
        public int usersCount;
    }

    [Serializable]
    public class Classes_old : PaginatedObject<Class>
    {
        [JsonProperty]
        private List<Class> clazzList;

        [JsonIgnore]
        public override List<Class> List { get { return clazzList; } }
        public void initialize()
        {
            this.clazzList = new List<Class>();
        }

        public Classes ToClassesNew()
        {
            Classes classes = new Classes();
            classes.setClassesList(this.clazzList);
            return classes;
        }
    }

    [Serializable]
    public class Classes : PaginatedObject<Class>
    {
        [JsonProperty]
        private List<Class> classes;

        [JsonIgnore]
        public override List<Class> List { get { return classes; } }
        public void initialize()
        {
            this.classes = new List<Class>();
        }

        public void setClassesList(List<Class> pList)
        {
            this.classes = pList;
        }
    }

    [Serializable]
    public class LoginCredentials
    {
        public string email;
        public string pin;

        public LoginCredentials(string pEmail, string pPin)
        {
            this.email = pEmail;
            this.pin = pPin;
        }
    }

    [Serializable]
    public class Organization
    {
        public string id;
    }

    /// <summary>
    /// User class.
    /// </summary>
    [Serializable]
    public class User
    {
        // See Domain Model
        public string id;

        public string fname
        {
            get
            {
                return firstName;
            }
            set
            {
                firstName = value;
            }
        }

        public string firstName;

        public string lname
        {
            get
            {
                return lastName;
            }
            set
            {
                lastName = value;
            }
        }

        public string lastName;

        public string client
        {
            get
            {
                return organizationId;
            }
            set
            {
                organizationId = value;
            }
        }

        public string organizationId;

        public UserRoleEnum profile
        {
            get
            {
                return role;
            }
            set
            {
                role = value;
            }
        }

        [JsonConverter(typeof(StringEnumConverter))]
        public UserRoleEnum role;
        public string email;
        public string pin;
        public string learningPathId;
        [JsonConverter(typeof(StringEnumConverter))]
        public UserLateralityEnum laterality;

        /// <summary>
        /// Returns a JSON representation of this User.
        /// </summary>
        public override string ToString()
        {
            // JSON object
            return JsonConvert.SerializeObject(this);
        }
    }

    [Serializable]
    public class Users : PaginatedObject<User>
    {
        [JsonProperty]
        private List<User> users;

        [JsonIgnore]
        public override List<User> List { get { return users; } }
        public void initialize()
        {
            this.users = new List<User>();
        }
    }
}
