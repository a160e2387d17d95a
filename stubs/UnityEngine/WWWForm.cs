// Stand-in for UnityEngine.WWWForm: form fields, encoded as application/x-www-form-urlencoded.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        internal const string UrlEncoded = "application/x-www-form-urlencoded";

        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => m_Fields.Add(new KeyValuePair<string, string>(fieldName, value));

        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", UrlEncoded } };

        public byte[] data => Encode(m_Fields);

        internal static byte[] Encode(IEnumerable<KeyValuePair<string, string>> fields)
            => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value))));
    }
}
