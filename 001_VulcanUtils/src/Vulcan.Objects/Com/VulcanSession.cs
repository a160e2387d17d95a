using System;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Vulcan.Com;
using Vulcan.Config;
using Vulcan.Utils;

using System.Collections.Specialized;

namespace Vulcan.Objects.Com
{
    [Serializable]
    public class VulcanSession
    {
        public string currentOrganizationId;
        public string currentSimulatorUserId;
        public string currentLocale;
        public string productId;
    }

    public class VulcanWebClient : WebClient
    {
        /// <summary>
        /// Timeout in milliseconds, 0 = no timeout
        /// </summary>
        public int Timeout {get; set;}

        public VulcanSession VulcanSession {get; set;}

        protected const string cRequestAuthToken = "Authorization";

        protected const string cBearer = "Bearer ";

        private string mAuthToken = null;

        public string AuthToken
        {
            get
            {
                return cBearer + mAuthToken;
            }
            set
            {
                mAuthToken = value;
            }
        }

        protected const string cVulcanSession = "Vulcan-Session";

        protected const int cRequestTimeOut = 30000;

        public VulcanWebClient(KeycloakToken pKcToken = null, int pTimeout = cRequestTimeOut)
        {
            if (pKcToken != null)
            {
                this.AuthToken = pKcToken.access_token;
            }
            this.VulcanSession = new VulcanSession();
            this.Timeout = pTimeout;
            this.Encoding = System.Text.Encoding.UTF8;
        }

        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest w = base.GetWebRequest(uri);
            if (this.Timeout > 0)
            {
                w.Timeout = this.Timeout;
                ((HttpWebRequest)w).ReadWriteTimeout = this.Timeout;
            }
            if (this.mAuthToken != null)
            {
                w.Headers.Set(cRequestAuthToken, this.AuthToken);
            }
            if (this.VulcanSession != null)
            {
                w.Headers.Set(cVulcanSession, JsonSerializeObject(this.VulcanSession));
            }
            return w;
        }

        public T routeGet<T>(string pRoute)
        {
            if (this.mAuthToken != null)
            {
                this.Headers.Set(cRequestAuthToken, this.AuthToken);
            }
            if (this.VulcanSession != null)
            {
                this.Headers.Set(cVulcanSession, JsonSerializeObject(this.VulcanSession));
                Logger.LogInfo("Vulcan Session : " + JsonSerializeObject(this.VulcanSession));
            }
            string result = this.DownloadString(pRoute);
            return JsonConvert.DeserializeObject<T>(result);
        }

        public string routeGet(string pRoute)
        {
            return this.DownloadString(pRoute);
        }

        public T routePost<T>(string pRoute, NameValueCollection pValues = null)
        {
            if (pValues == null)
            {
                pValues = new NameValueCollection();
            }
            byte[] responseArray = this.UploadValues(pRoute, pValues);
            string result = System.Text.Encoding.UTF8.GetString(responseArray);
            return JsonConvert.DeserializeObject<T>(result);
        }

        public U routePost<T, U>(string pRoute, T pObject)
        {
            if (this.mAuthToken != null)
            {
                this.Headers.Set(cRequestAuthToken, this.AuthToken);
            }
            if (this.VulcanSession != null)
            {
                this.Headers.Set(cVulcanSession, JsonSerializeObject(this.VulcanSession));
                Logger.LogInfo("Vulcan Session : " + JsonSerializeObject(this.VulcanSession));
            }
            this.Headers.Set(HttpRequestHeader.ContentType, "application/json; charset=utf-8");
            byte[] responseArray = this.UploadData(pRoute, "POST", System.Text.Encoding.UTF8.GetBytes(this.JsonSerializeObject(pObject)));
            string result = System.Text.Encoding.UTF8.GetString(responseArray);
            return JsonConvert.DeserializeObject<U>(result);
        }

        public T routePost<T>(string pRoute, string pJsonObject)
        {
            if (this.mAuthToken != null)
            {
                this.Headers.Set(cRequestAuthToken, this.AuthToken);
            }
            if (this.VulcanSession != null)
            {
                this.Headers.Set(cVulcanSession, JsonSerializeObject(this.VulcanSession));
                Logger.LogInfo("Vulcan Session : " + JsonSerializeObject(this.VulcanSession));
            }
            this.Headers.Set(HttpRequestHeader.ContentType, "application/json; charset=utf-8");
            byte[] responseArray = this.UploadData(pRoute, "POST", System.Text.Encoding.UTF8.GetBytes(pJsonObject));
            string result = System.Text.Encoding.UTF8.GetString(responseArray);
            return JsonConvert.DeserializeObject<T>(result);
        }

        public string routePost<T>(string pRoute, T pObject)
        {
            if (this.mAuthToken != null)
            {
                this.Headers.Set(cRequestAuthToken, this.AuthToken);
            }
            if (this.VulcanSession != null)
            {
                this.Headers.Set(cVulcanSession, JsonSerializeObject(this.VulcanSession));
                Logger.LogInfo("Vulcan Session : " + JsonSerializeObject(this.VulcanSession));
            }
            this.Headers.Set(HttpRequestHeader.ContentType, "application/json; charset=utf-8");
            byte[] responseArray = this.UploadData(pRoute, "POST", System.Text.Encoding.UTF8.GetBytes(this.JsonSerializeObject(pObject)));
            string result = System.Text.Encoding.UTF8.GetString(responseArray);
            return result;
        }

        public U routePut<T, U>(string pRoute, T pObject)
        {
            if (this.mAuthToken != null)
            {
                this.Headers.Set(cRequestAuthToken, this.AuthToken);
            }
            if (this.VulcanSession != null)
            {
                this.Headers.Set(cVulcanSession, JsonSerializeObject(this.VulcanSession));
                Logger.LogInfo("Vulcan Session : " + JsonSerializeObject(this.VulcanSession));
            }
            this.Headers.Set(HttpRequestHeader.ContentType, "application/json; charset=utf-8");
            byte[] responseArray = this.UploadData(pRoute, "PUT", System.Text.Encoding.UTF8.GetBytes(this.JsonSerializeObject(pObject)));
            string result = System.Text.Encoding.UTF8.GetString(responseArray);
            return JsonConvert.DeserializeObject<U>(result);
        }

        public string JsonSerializeObject(object pObject)
        {
            return JsonConvert.SerializeObject(pObject, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }
    }
}
