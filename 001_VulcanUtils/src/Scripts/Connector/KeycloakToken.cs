using System;

namespace Vulcan.Com
{
    /// <summary>
    /// Answer of the Keycloak token endpoint.
    /// </summary>
    [Serializable]
    public class KeycloakToken
    {
        public string access_token;
        public int expires_in;
        public int refresh_expires_in;
        public string refresh_token;
        public string token_type;
        public string id_token;
        public string session_state;
        public string scope;
    }

    /// <summary>
    /// Request body holding a single id.
    /// </summary>
    [Serializable]
    public class IdElement<T>
    {
        public T id;

        public IdElement(T pId)
        {
            this.id = pId;
        }
    }
}
