/*
 * Plain holder for a user's id, password, token and role, each set once by the constructor and
 * left publicly writable.
 */
using UnityEngine;

namespace SeldeTro.nWebservice
{
    public class User
    {
        public string idPerso;
        public string password;
        public string token;
        public string role;

        public User(string _idPerso, string _password, string _token, string _role)
        {
            idPerso = _idPerso;
            password = _password;
            token = _token;
            role = _role;
        }
    }
}
