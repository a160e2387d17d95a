using System;
using System.Globalization;
using System.IO;
using System.Linq;
using SeldeTro;
using SeldeTro.nWebservice;
using Servers;
using StandIn;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;
using static Program.Tests.Player;

namespace Program.Tests
{
    // The EnVi build against the SeldeTro, hub and licence stand-ins. The licences stay in force: the platform jobs are tried
    // from behind them (the distribution licence's serial screen, hidden by a call, is the game's only gate; the hub is not chosen).
    public class EnViTests : IDisposable
    {
        const string Screens = "EnViUI/Screens/";

        readonly SeldeTroServer m_Platform = new SeldeTroServer(HttpStandIn.FreePort());

        public void Dispose()
        {
            m_Platform.Dispose();
            Host.EnViUIScene.UseHub = false;
            Webservice.Logout();
        }

        static string Screen(string path) => Text(Screens + path);

        static void HideTheSerialScreen() => StandIn.Console.Execute("call DistributionLicenceManager/Content GameObject.SetActive [false]");

        void StartOnThePlatform()
        {
            Start(true);
            HideTheSerialScreen();
            Webservice.hostAPI = m_Platform.Url + "/";
        }

        // What the program writes on the console while the action runs.
        static string Output(Action action)
        {
            var output = new StringWriter();
            TextWriter console = System.Console.Out;
            System.Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                System.Console.SetOut(console);
            }
            return output.ToString();
        }

        // Frames that also take real time, while the hub answers on its own thread: 5 s of them at most.
        static void FramesUntil(Func<bool> done)
        {
            for (int i = 0; i < 60 * 5 && !done(); i++)
            {
                System.Threading.Thread.Sleep(5);
                Frames(1);
            }
        }

        void LogIn(string login, string password)
        {
            StandIn.Console.Execute("type " + Screens + "Login/Login " + login);
            StandIn.Console.Execute("type " + Screens + "Login/Password " + password);
            Click(Screens + "Login/ConnectionButton", 30);
        }

        [Fact]
        public void Start_ShowsTheSerialScreen_WhichTheLicenceServerRefusesAndWhichTakesTheClicksUntilHidden()
        {
            using var licences = new LicenceServer(HttpStandIn.FreePort());
            UnityWebRequest.HostPorts["licences.example"] = int.Parse(licences.Url.Split(':').Last());
            Start(true);
            const string Normal = "DistributionLicenceManager/Content/CanvasScreen/Normal/";

            Assert.True(Find("DistributionLicenceManager/Content").activeSelf);
            Assert.Equal("Licence Requise", Text(Normal + "Text"));
            StandIn.Console.Execute("type " + Normal + "Field/InputField ABCD-1234");
            Click(Normal + "Field/ButtonOk", 30);

            Assert.Equal("The licence server refuses this code.\n[cutvr]", Text(Normal + "TextError"));
            Assert.True(Find("DistributionLicenceManager/Content").activeSelf);
            Assert.False(File.Exists(Path.Combine(Application.dataPath, "..", "DistributionLicense.lic")));
            var clock = System.Diagnostics.Stopwatch.StartNew();
            Frames(120);
            Assert.True(clock.ElapsedMilliseconds < 1000, "the ended request held 2 s of frames to real time");

            Click(Screens + "Login/GuestButton");
            Assert.False(Find(Screens + "Main").activeSelf);
            HideTheSerialScreen();
            Click(Screens + "Login/GuestButton");
            Assert.True(Find(Screens + "Main").activeSelf);
        }

        [Fact]
        public void HubChosen_RefusesTheProgram_WhichQuits()
        {
            int port = HttpStandIn.FreePort();
            using var hub = new HubServer(port);
            Host.EnViUIScene.HubPort = port;
            Host.EnViUIScene.UseHub = true;

            Start(true);
            Assert.False(Find("DistributionLicenceManager").activeSelf);
            FramesUntil(() => Engine.QuitRequested);

            Assert.True(Engine.QuitRequested);
            Assert.EndsWith("Not authorized by server</color>", Text("SeldeTroDesc/Canvas/Image/Text"));
            Assert.True(SeldeTroDesc.IsHubServerConnected());
            StandIn.Console.Run(new StringReader(""));
            Assert.Null(SeldeTroDesc.GetClient());
            Engine.QuitRequested = false;
        }

        [Fact]
        public void HubChosen_WithNoHubOnItsPort_TriesToConnectAboutOnceASecond()
        {
            Host.EnViUIScene.HubPort = HttpStandIn.FreePort();
            Host.EnViUIScene.UseHub = true;
            try
            {
                Start(true);
                System.Threading.Thread.Sleep(2500);
                Assert.InRange(SeldeTroDesc.GetTentativesConnectionCount(), 3, 5);
            }
            finally
            {
                SeldeTroDesc.DisconnectFromHubServer();
            }
        }

        [Fact]
        public void HubSide_WithoutACanvas_ConnectsToTheHub_AndGetsItsAnswers()
        {
            int port = HttpStandIn.FreePort();
            using var hub = new HubServer(port);
            var errors = new System.Collections.Generic.List<string>();
            UnityEngine.Events.UnityAction<SeldeTro.LauncherSystem.ProtocolError, string> onError = (code, error) => errors.Add(code + ": " + error);
            SeldeTroDesc.onServerSentError.AddListener(onError);
            try
            {
                Start(true);
                StandIn.Console.Execute("add EnViConnector SeldeTroDesc");
                StandIn.Console.Execute("set EnViConnector SeldeTroDesc.clientType Server");
                StandIn.Console.Execute("set EnViConnector SeldeTroDesc.port " + port);
                FramesUntil(SeldeTroDesc.IsHubServerConnected);
                StandIn.Console.Execute("call SeldeTro.SeldeTroDesc.AskLaunchApp [\"CutVR.exe\", \"cutvr\"]");
                FramesUntil(() => errors.Count > 0);

                Assert.Equal(new[] { "AppNotFound: No application cutvr in the hub." }, errors);
            }
            finally
            {
                SeldeTroDesc.onServerSentError.RemoveListener(onError);
                SeldeTroDesc.DisconnectFromHubServer();
            }
        }

        [Fact]
        public void Trainee_LogsInOnlyWithTheRightPassword_AndACoachGetsHisTrainees()
        {
            StartOnThePlatform();

            LogIn("lea.durand", "wrong");
            Assert.False(Find(Screens + "Main").activeSelf);
            string output = Output(() => LogIn("lea.durand", "trainee-pass"));
            Assert.True(Find(Screens + "Main").activeSelf);
            Assert.Contains(m_Platform.Url + "/editor/login", output);
            Assert.DoesNotContain("trainee-pass", output);
            Assert.Equal("p-1", Webservice.mLoggedUser.idPerso);
            Assert.Equal("cutvr", Webservice.mCurrentApplication.id);
            Click(Screens + "Main/LogoutButton");
            Assert.Null(Webservice.mLoggedUser);
            Assert.True(Find(Screens + "Login").activeSelf);

            LogIn("paul.martin", "coach-pass");
            Assert.Equal(new[] { "p-1", "p-2" }, Webservice.mApprenants.Select(a => a.idPerso));
        }

        [Fact]
        public void ChosenMission_IsRecordedAndReported_AndItsEndShowsTheResults()
        {
            StartOnThePlatform();
            LogIn("lea.durand", "trainee-pass");

            Click(Screens + "Main/EvaluationButton");
            Click(Screens + "Main/ScenarioMissions/DuckPart2");
            Click(Screens + "Main/Count1");
            Assert.Equal("[Évaluation] Canard filets", Screen("Main/MissionName"));
            Click(Screens + "Main/StartButton", 30);
            Assert.Equal("p-1", (string)m_Platform.Passages.Values.Single()["user"]);
            Assert.Equal("Evaluation", (string)m_Platform.Passages.Values.Single()["mode"]);
            Assert.Equal("1 / 1", Screen("InGame/Remaining"));

            // On a machine with a comma decimal separator, as a French one.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("fr-FR");
            string output;
            try
            {
                output = Output(() => Click("ValidationButton", 30));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            var passage = m_Platform.Passages.Values.Single();
            Assert.Equal(4, passage["events"].Count());
            Assert.Equal("Ordre de découpe", (string)passage["events"][0]["name"]);
            Assert.Equal("False", (string)passage["end"]["success"]);
            Assert.Equal("0.5833333", (string)passage["end"]["score"]);
            Assert.Single(output.Split('\n'), line => line.StartsWith("[Log] End Mission request done !"));
            Assert.True(Find(Screens + "InGame/Results").GetComponent<Canvas>().enabled);
            Assert.Equal("2 erreurs", Screen("InGame/Results/ProcessScore/Com"));
            Assert.Equal(new[] { "GlobalScore" }, Find(Screens + "InGame/Results").GetComponentsInChildren<Text>()
                .Where(t => t.text.EndsWith("%")).Select(t => t.transform.parent.name));
        }

        [Fact]
        public void MissionStart_WhenThePlatformIsGoneOnceTheMissionIsAdded_ReportsTheError()
        {
            StartOnThePlatform();
            LogIn("lea.durand", "trainee-pass");

            Assert.Contains(m_Platform.Url + "/stats-vr/add-or-update-missions", Output(() => Click(Screens + "Main/StartButton", 0)));
            Webservice.hostAPI = "http://127.0.0.1:" + HttpStandIn.FreePort() + "/";
            Assert.Contains("[Error] Start Mission request Error: Request error", Output(() => Frames(30)));
            Assert.Empty(m_Platform.Passages);
        }

        [Fact]
        public void SkillValidation_IsRefusedForASkillThePlatformHasNot()
        {
            StartOnThePlatform();
            LogIn("lea.durand", "trainee-pass");
            Click(Screens + "Main/StartButton", 30);
            var answers = new System.Collections.Generic.List<bool>();

            Webservice.ValidSkill("p-1", "juggling", (ok, error) => answers.Add(ok));
            Webservice.ValidSkill("p-1", "cut-duck", (ok, error) => answers.Add(ok));
            Frames(30);

            Assert.Equal(new[] { false, true }, answers);
            Assert.Equal(new[] { ("p-1", "cut-duck") }, m_Platform.Skills);
        }

        [Fact]
        public void NinjaLevelChosen_StartsANinjaMission_AndTheStatsButtonOpensThePlatformsPage()
        {
            StartOnThePlatform();
            LogIn("lea.durand", "trainee-pass");
            var output = new StringWriter();
            TextWriter console = System.Console.Out;
            System.Console.SetOut(output);

            Click(Screens + "Main/NinjaButton");
            Click(Screens + "Main/NinjaMissions/Chief");
            Click(Screens + "Main/StatsButton", 30);
            System.Console.SetOut(console);
            Click(Screens + "Main/StartButton", 30);

            Assert.Contains("OpenURL " + m_Platform.Url + "/stats/p-1", output.ToString());
            Assert.Equal(GameManager.GameMode.Ninja, GameManager.instance.gameMode);
            Assert.Equal(GameManager.NinjaDifficulty.CHIEF, GameManager.instance.ninjaDifficulty);
            Assert.Equal("Formation", (string)m_Platform.Passages.Values.Single()["mode"]);
        }

        [Fact]
        public void MainScreen_OpensOnTheScenarioMissions_AndNinjaThenAScenarioModeSwitchTheLists()
        {
            StartOnThePlatform();
            LogIn("lea.durand", "trainee-pass");
            bool[] Shown() => new[] { Find(Screens + "Main/ScenarioMissions/Chicken").activeSelf, Find(Screens + "Main/NinjaMissions/Operator").activeSelf };

            Assert.Equal(new[] { true, false }, Shown());
            Click(Screens + "Main/NinjaButton");
            Assert.Equal(new[] { false, true }, Shown());
            Click(Screens + "Main/TrainingButton");
            Assert.Equal(new[] { true, false }, Shown());
        }

        [Fact]
        public void SeldeTroDesc_ReadsThePlatformFromItsConfig_AndWritesADefaultOneWhenItIsMissing()
        {
            string config = Path.Combine(Application.dataPath, "..", "SeldeTroConfig.cfg");
            string shipped = File.ReadAllText(config);
            Start(true);
            Assert.Equal("http://127.0.0.1:5082/", Webservice.hostAPI);

            File.Delete(config);
            try
            {
                Start(true);
                Assert.Contains("<serverIp>https://api.platform-c.example/</serverIp>", File.ReadAllText(config));
            }
            finally
            {
                File.WriteAllText(config, shipped);
            }
        }
    }
}
