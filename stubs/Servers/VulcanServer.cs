// Stand-in for the Vulcan training platform and its Keycloak token endpoint: the routes VulcanAPI builds, over an in-memory store seeded from vulcan-seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class VulcanServer : HttpStandIn
    {
        readonly JObject m_Seed;
        readonly Dictionary<string, string> m_Tokens = new Dictionary<string, string>(); // access token -> id token
        readonly HashSet<string> m_LoggedUsers = new HashSet<string>();

        /// <summary>The results the simulator sent, by id.</summary>
        public readonly Dictionary<string, JObject> Results = new Dictionary<string, JObject>();

        /// <summary>The messages posted to each event hub.</summary>
        public readonly Dictionary<string, List<JObject>> HubMessages = new Dictionary<string, List<JObject>>();

        public VulcanServer(int port) : base(port)
        {
            m_Seed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "vulcan-seed.json")));
        }

        static (int, string) Json(JToken token) => (200, token.ToString(Formatting.None));

        static readonly (int, string) NotFound = (404, "{\"error\":\"not found\"}");

        IEnumerable<JObject> Users => m_Seed["users"].Children<JObject>();

        JObject UserById(string id) => Users.FirstOrDefault(u => (string)u["id"] == id);

        protected override (int, string) Handle(HttpListenerRequest request, string body)
        {
            string path = request.Url.AbsolutePath;
            var query = HttpUtility.ParseQueryString(request.Url.Query);
            string realm = "/auth/realms/" + m_Seed["realm"] + "/protocol/openid-connect";
            if (path == realm + "/token" && request.HttpMethod == "POST")
                return Token(HttpUtility.ParseQueryString(body));
            if (path == realm + "/logout")
            {
                foreach (var token in m_Tokens.Where(t => t.Value == query["id_token_hint"]).ToList())
                    m_Tokens.Remove(token.Key);
                return (204, "");
            }
            Match hub = Regex.Match(path, "^/([^/]+)/messages$");
            if (hub.Success && request.HttpMethod == "POST")
            {
                if (request.Headers["Authorization"]?.StartsWith("SharedAccessSignature sr=") != true)
                    return (401, "");
                string name = hub.Groups[1].Value;
                if (!HubMessages.ContainsKey(name))
                    HubMessages[name] = new List<JObject>();
                HubMessages[name].Add(JObject.Parse(body));
                return (201, "");
            }
            string bearer = request.Headers["Authorization"];
            if (bearer == null || !bearer.StartsWith("Bearer ") || !m_Tokens.ContainsKey(bearer.Substring(7)))
                return (401, "{\"error\":\"unauthorized\"}");
            var session = JObject.Parse(request.Headers["Vulcan-Session"] ?? "{}");
            if ((string)session["currentOrganizationId"] != (string)m_Seed["organization"]["id"])
                return (403, "{\"error\":\"unknown organization\"}");
            JObject user = UserById((string)session["currentSimulatorUserId"]);
            return Api(request.HttpMethod, path, query, body, user);
        }

        (int, string) Token(System.Collections.Specialized.NameValueCollection form)
        {
            bool client = form["client_id"] == (string)m_Seed["clientId"] && form["client_secret"] == (string)m_Seed["clientSecret"];
            bool simulator = m_Seed["simulators"].Any(s => (string)s["serialNumber"] == form["username"] && (string)s["activationKey"] == form["password"]);
            if (!client || !simulator || form["grant_type"] != "password")
                return (401, "{\"error\":\"invalid_grant\"}");
            string access = Guid.NewGuid().ToString("N"), id = Guid.NewGuid().ToString("N");
            m_Tokens[access] = id;
            return Json(new JObject
            {
                ["access_token"] = access, ["expires_in"] = 300, ["refresh_expires_in"] = 1800, ["refresh_token"] = Guid.NewGuid().ToString("N"),
                ["token_type"] = "Bearer", ["id_token"] = id, ["session_state"] = Guid.NewGuid().ToString("N"), ["scope"] = form["scope"]
            });
        }

        static (int, string) Page(string key, IEnumerable<JToken> items, System.Collections.Specialized.NameValueCollection query)
        {
            int first = int.Parse(query["first"] ?? "0"), count = int.Parse(query["count"] ?? "100");
            List<JToken> all = items.ToList();
            return Json(new JObject { ["size"] = all.Count, ["first"] = first, ["max"] = count, [key] = new JArray(all.Skip(first).Take(count)) });
        }

        (int, string) Api(string verb, string path, System.Collections.Specialized.NameValueCollection query, string body, JObject user)
        {
            Match m;
            if (verb == "GET" && path == "/api/simu/classes")
                return Page("classes", m_Seed["classes"].Select(c => new JObject
                {
                    ["id"] = c["id"], ["name"] = c["name"], ["usersCount"] = Users.Count(u => (string)u["classId"] == (string)c["id"])
                }), query);
            if (verb == "GET" && (m = Regex.Match(path, "^/api/simu/classes/([^/]+)/users$")).Success)
                return Page("users", Users.Where(u => (string)u["classId"] == m.Groups[1].Value), query);
            if (verb == "GET" && path == "/api/simu/users")
                return Page("users", Users, query);
            if (verb == "POST" && path == "/api/simu/users/search")
            {
                JObject found = Users.FirstOrDefault(u => (string)u["email"] == (string)JObject.Parse(body)["id"]);
                return found == null ? NotFound : Json(found);
            }
            if (verb == "POST" && path == "/api/simu/users/login")
            {
                JObject credentials = JObject.Parse(body);
                JObject found = Users.FirstOrDefault(u => (string)u["email"] == (string)credentials["email"] && (string)u["pin"] == (string)credentials["pin"]);
                if (found == null)
                    return (401, "{\"error\":\"wrong email or pin\"}");
                m_LoggedUsers.Add((string)found["id"]);
                return Json(found);
            }
            if (user == null || !m_LoggedUsers.Contains((string)user["id"]))
                return (403, "{\"error\":\"no trainee logged in\"}");
            if (verb == "GET" && path == "/api/simu/users/logout")
            {
                m_LoggedUsers.Remove((string)user["id"]);
                return (200, "\"OK\"");
            }
            JObject learningPath = LearningPathOf(user);
            if (verb == "GET" && path == "/api/simu/learning-path")
                return Json(learningPath);
            if (verb == "GET" && path == "/api/simu/learning-path/summary/legacy")
                return Json(new JObject());
            if (verb == "GET" && path == "/api/simu/learning-path/summary")
                return Json(Summary(learningPath));
            if (verb == "GET" && (m = Regex.Match(path, "^/api/simu/exercises/([^/]+)$")).Success)
            {
                JToken exercise = learningPath["exercises"].FirstOrDefault(e => (string)e["id"] == m.Groups[1].Value);
                return exercise == null ? NotFound : Json(exercise);
            }
            return ResultRoutes(verb, path, body, user);
        }

        // The trainee's learning path, with each exercise's status from the results sent.
        JObject LearningPathOf(JObject user)
        {
            var path = (JObject)m_Seed["learningPaths"].First(p => (string)p["id"] == (string)user["learningPathId"]).DeepClone();
            foreach (JObject exercise in path["exercises"])
            {
                JObject last = Results.Values.LastOrDefault(r => (string)r["userId"] == (string)user["id"] && (string)r["exerciseId"] == (string)exercise["id"]);
                exercise["status"] = last?["status"] ?? "TODO";
            }
            int done = path["exercises"].Count(e => (string)e["status"] == "SUCCEED");
            path["progress"] = 100f * done / path["exercises"].Count();
            return path;
        }

        static JObject Summary(JObject learningPath)
        {
            var exercises = new JArray(learningPath["exercises"].Select(e => new JObject
            {
                ["id"] = e["id"], ["tag"] = e["tag"], ["name"] = e["name"], ["pathExerciseOrder"] = e["pathExerciseOrder"],
                ["domain"] = e["domain"]["tag"], ["module"] = e["moduleName"]["tag"], ["levels"] = e["levels"]?.Count() ?? 0,
                ["status"] = e["status"], ["difficulty"] = e["difficulty"]
            }));
            int done = exercises.Count(e => (string)e["status"] == "SUCCEED");
            string status = done == exercises.Count ? "DONE" : exercises.Any(e => (string)e["status"] != "TODO") ? "IN_PROGRESS" : "TODO";
            return new JObject { ["exercises"] = exercises, ["status"] = status };
        }

        (int, string) ResultRoutes(string verb, string path, string body, JObject user)
        {
            Match m;
            if (verb == "POST" && (path == "/api/simu/results" || path == "/api/simu/results/legacy") || verb == "GET" && path == "/api/simu/results/new")
            {
                JObject result = verb == "POST" ? JObject.Parse(body) : new JObject();
                result["id"] = "r-" + (Results.Count + 1);
                result["userId"] = user["id"];
                Results[(string)result["id"]] = result;
                return Json(result);
            }
            if ((m = Regex.Match(path, "^/api/simu/results/([^/]+)(/samples(/legacy)?)?$")).Success && (verb == "PUT" || verb == "POST"))
            {
                if (!Results.TryGetValue(m.Groups[1].Value, out JObject result))
                    return NotFound;
                JObject sent = JObject.Parse(body);
                if (m.Groups[2].Success)
                    result["samplings"] = m.Groups[3].Success ? sent["sampling"]["learningVars"] : sent["samplings"];
                else
                    result.Merge(sent, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                result["id"] = m.Groups[1].Value;
                return Json(result);
            }
            return NotFound;
        }
    }
}
