// Stand-in for the SeldeTro platform's web service: logins, applications and missions, mission passages with their events
// and ends, skills and stats, over an in-memory store seeded from seldetro-seed.json.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class SeldeTroServer : HttpStandIn
    {
        readonly JObject m_Seed;
        readonly Dictionary<string, JObject> m_Tokens = new Dictionary<string, JObject>(); // apikey -> user

        /// <summary>The missions started, by passage token: user, mission, mode, events, and the end once sent.</summary>
        public readonly Dictionary<string, JObject> Passages = new Dictionary<string, JObject>();

        /// <summary>The skills validated: user and skill.</summary>
        public readonly List<(string user, string skill)> Skills = new List<(string, string)>();

        public SeldeTroServer(int port) : base(port)
        {
            m_Seed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seldetro-seed.json")));
        }

        static (int, string) Json(object value) => (200, JsonConvert.SerializeObject(value));

        static (int, string) Refused(string error) => Json(new { status = false, error });

        JObject User(string idPerso) => m_Seed["users"].Children<JObject>().FirstOrDefault(u => (string)u["idPerso"] == idPerso);

        protected override (int, string) Handle(HttpListenerRequest request, string body)
        {
            string path = request.Url.AbsolutePath.Trim('/');
            NameValueCollection query = request.HttpMethod == "POST" ? HttpUtility.ParseQueryString(body) : HttpUtility.ParseQueryString(request.Url.Query);
            if (path == "editor/login")
                return Login(query);
            if (!m_Tokens.TryGetValue(query["apikey"] ?? "", out JObject user))
                return Refused("Unknown apikey");
            switch (path)
            {
                case "editor/GetApprenantsList":
                    return Json(new { status = true, apprenants = Trainees(user) });
                case "stats-vr/get-infos-applications":
                    return Json(new { status = true, applications = m_Seed["applications"] });
                case "stats-vr/add-or-update-missions":
                    JObject application = Application(query["application"]);
                    if (application == null)
                        return Refused("Unknown application");
                    var missions = (JArray)application["missions"];
                    missions.Where(m => (string)m["privateId"] == query["missions[0][privateId]"]).ToList().ForEach(m => m.Remove());
                    missions.Add(new JObject { ["privateId"] = query["missions[0][privateId]"], ["name"] = query["missions[0][name]"], ["description"] = query["description"] });
                    return Json(new { status = true });
                case "stats-vr/start-mission":
                    if (Application(query["application"])?["missions"].Any(m => (string)m["privateId"] == query["mission"]) != true || User(query["userIdPerso"]) == null)
                        return Refused("Unknown mission or user");
                    string passage = "passage-" + (Passages.Count + 1);
                    Passages[passage] = new JObject
                    {
                        ["user"] = query["userIdPerso"], ["mission"] = query["mission"], ["mode"] = query["mode"], ["events"] = new JArray()
                    };
                    return Json(new { status = true, passage });
                case "stats-vr/send-event":
                case "stats-vr/end-mission":
                    if (!Passages.TryGetValue(query["tokenPassage"] ?? "", out JObject open) || open["end"] != null)
                        return Refused("No mission in progress for this passage");
                    JObject fields = JObject.FromObject(query.AllKeys.Where(k => k != "apikey" && k != "tokenPassage").ToDictionary(k => k, k => query[k]));
                    if (path == "stats-vr/end-mission")
                        open["end"] = fields;
                    else
                        ((JArray)open["events"]).Add(fields);
                    return Json(new { status = true });
                case "editor/validate-skill":
                    if (User(query["userIdPerso"]) == null || m_Seed["skills"].All(s => (string)s["id"] != query["skill"]))
                        return Refused("Unknown user or skill");
                    Skills.Add((query["userIdPerso"], query["skill"]));
                    return Json(new { status = true });
                case "editor/get-skill-tree":
                    return Json(new { status = true, skills = m_Seed["skills"] });
                case "editor/go-to-stats":
                    return User(query["userIdPerso"]) == null
                        ? Refused("Unknown user")
                        : Json(new { status = true, redirectUrl = Url + "/stats/" + query["userIdPerso"] });
                default:
                    return (404, "{\"status\":false,\"error\":\"Not found\"}");
            }
        }

        JObject Application(string id) => m_Seed["applications"].Children<JObject>().FirstOrDefault(a => (string)a["id"] == id);

        (int, string) Login(NameValueCollection query)
        {
            JObject user = m_Seed["users"].Children<JObject>().FirstOrDefault(u => (string)u["login"] == query["username"] && (string)u["password"] == query["password"]);
            if (user == null)
                return Refused("Wrong login or password");
            string apikey = Guid.NewGuid().ToString("N");
            m_Tokens[apikey] = user;
            var answer = new JObject
            {
                ["status"] = true, ["idPerso"] = user["idPerso"], ["nom"] = user["nom"], ["prenom"] = user["prenom"], ["apikey"] = apikey, ["role"] = user["role"]
            };
            if (user["apprenants"] != null)
                answer["apprenants"] = JArray.FromObject(Trainees(user));
            return (200, answer.ToString(Formatting.None));
        }

        // A coach's trainees, with the missions each has played in each application: tries by mode and total time.
        IEnumerable<object> Trainees(JObject coach) => (coach["apprenants"] ?? new JArray()).Select(id => User((string)id)).Select(t => new
        {
            lastName = t["nom"], firstName = t["prenom"], idPerso = t["idPerso"], role = t["role"],
            contenus = m_Seed["applications"].Select(a => new
            {
                applicationVrId = a["id"],
                missions = Passages.Values.Where(p => (string)p["user"] == (string)t["idPerso"] && a["missions"].Any(m => (string)m["privateId"] == (string)p["mission"]))
                    .GroupBy(p => (string)p["mission"]).Select(g => new
                    {
                        name = (string)a["missions"].First(m => (string)m["privateId"] == g.Key)["name"], privateId = g.Key,
                        totalTime = g.Sum(p => double.TryParse((string)p["end"]?["time"], out double time) ? time : 0),
                        nbTry = g.Count(), nbTryFormation = g.Count(p => (string)p["mode"] == "Formation"), nbTryEvaluation = g.Count(p => (string)p["mode"] == "Evaluation")
                    })
            })
        });
    }
}
