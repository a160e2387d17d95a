/*
 * Drives the Vulcan connector against a VulcanServer that each test starts on its own port. The
 * licence is built in code, and the config file is read from the data path before initialize runs.
 * Tests cover listing, PIN login, learning paths, results, and the event hub loops that post
 * samples and events from the static VulcanOverseer lists until stopped. Those lists and
 * VulcanAPI.EventHubBaseURI are static, so the class sits in the VulcanStatics collection, whose
 * tests xUnit runs one at a time, and Dispose stops the server and clears the lists after each
 * test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Servers;
using Vulcan;
using Vulcan.Com;
using Vulcan.Config;
using Vulcan.License;
using Vulcan.Objects.Pedagogy;
using Vulcan.Objects.User;
using Xunit;

namespace Program.Tests
{
    // The connector against the Vulcan platform stand-in, from behind the licence check: the licence object is given, not read.
    [Collection("VulcanStatics")]
    public class VulcanPlatformTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own server, on the port that FreePort returns.
        /// </summary>
        private readonly VulcanServer mServer = new VulcanServer(HttpStandIn.FreePort());
        private readonly Vulcan.Com.VulcanConnector mConnector;

        public VulcanPlatformTests()
        {
            // The config path must be set before the file is read; the connector is then created
            // with a licence whose host is this server's URL.
            VulcanConfig.SetConfigFilePath(Path.Combine(UnityEngine.Application.dataPath, "VulcanConfig.ini"));
            VulcanConfig.ReadConfigFile();
            mConnector = new Vulcan.Com.VulcanConnector(new VulcanLicense
            {
                host = mServer.Url,
                serialNumber = "CUTVR-SIM-0001",
                activationKey = "stand-in-activation-0001",
                organizationId = "org-1",
                product = new Product { id = "cutvr" }
            });
            // Every test starts with a connector that has already passed initialize; the wrong-key
            // test below shows initialize throwing instead.
            mConnector.initialize();
        }

        public void Dispose()
        {
            mServer.Dispose();
            // The overseer lists are static and would otherwise carry samples and events into the
            // next test.
            VulcanOverseer.Samples.Clear();
            VulcanOverseer.Events.Clear();
        }

        [Fact]
        public void Connector_ListsClassesAndUsers_AndLogsTraineeInOnlyWithTheRightPin()
        {
            // The server holds two classes, and the first has two users; all four users fit the
            // first page of ten.
            Classes lClasses = mConnector.requestGetClasses(0, 10);
            Users lUsers = mConnector.requestGetUsersByClassId(lClasses.List[0].id, 0, 10);

            Assert.Equal(2, lClasses.size);
            Assert.Equal(2, lUsers.List.Count);
            Assert.Equal(4, mConnector.requestGetAllUsers(0, 10).size);
            // A wrong PIN returns null rather than throwing, and the right one returns the user
            // with its laterality.
            Assert.Null(mConnector.requestLoginTrainee(new User { email = lUsers.List[1].email, pin = "0000" }));
            User lTrainee = mConnector.requestLoginTrainee(new User { email = lUsers.List[1].email, pin = lUsers.List[1].pin });
            Assert.Equal(UserLateralityEnum.LEFT_HANDED, lTrainee.laterality);
            Assert.True(mConnector.requestLogoutTrainee(lTrainee));
        }

        [Fact]
        public void Connector_FetchesLearningPathAndExercise_AndSendsResultThatTheServerHolds()
        {
            // A known trainee logs in by email and PIN, then the learning path, its summary and
            // the first exercise are fetched for that login.
            User lTrainee = mConnector.requestLoginTrainee(new User { email = "alice@training.example", pin = "1234" });

            LearningPath lPath = mConnector.requestGetTraineeLearningPath(lTrainee);
            LearningPathSummary lSummary = mConnector.requestGetTraineeLearningPathSummary(lTrainee);
            Exercise lExercise = mConnector.requestGetExercise(lTrainee, lSummary.exercises[0]);
            string lResultId = mConnector.requestSendSimpleResult(lTrainee, new Result
            {
                exerciseId = lExercise.id, learningPathId = lPath.id, score = "80", status = ExerciseStatusEnum.SUCCEED, duration = "95000"
            });

            Assert.Equal("CUTVR.CHICKEN.FULLCUT", lExercise.tag);
            Assert.Equal(4, lExercise.sensors.Count);
            Assert.Equal("80", (string)mServer.Results[lResultId]["score"]);
            // The summary is fetched again after the send, so its first exercise now shows the
            // SUCCEED status the server holds.
            Assert.Equal(ExerciseStatusEnum.SUCCEED, mConnector.requestGetTraineeLearningPathSummary(lTrainee).exercises[0].status);
            // The update carries only a score, and the server's record of the same result shows
            // the new value.
            Assert.True(mConnector.requestUpdateResult(lTrainee, lResultId, new Result { score = "90" }));
            Assert.Equal("90", (string)mServer.Results[lResultId]["score"]);
            Assert.True(mConnector.requestSendResultWithSensors(lTrainee, new LegacyResult()));
            Assert.True(mConnector.requestSendSamples(lTrainee, lResultId, new LegacySamplingWrapper
            {
                sampling = new LegacySampling { learningVars = new System.Collections.Generic.List<SensorSamples> { new SensorSamples() } }
            }));
            // Two results exist, the simple one and the legacy one with sensors, and the sampling
            // posted for the first is kept under its samplings.
            Assert.Equal(2, mServer.Results.Count);
            Assert.Single(mServer.Results[lResultId]["samplings"]);
        }

        [Fact]
        public async Task Connector_EventHubLoops_SendWhatCameInWhileAPostWasInFlight()
        {
            // The hub base URI is static; it points both loops at this server.
            VulcanAPI.EventHubBaseURI = mServer.Url;
            VulcanOverseer.Samples.Add(new SensorSamples { tag = "knife", timestamps = new List<long> { 1 }, values = new List<float> { 0.5f }, scores = new List<float> { 1 } });
            VulcanOverseer.Events.Add(new Event { timestamp = 1, description = "first cut" });
            Task lSamples, lEvents;
            // The stand-in answers under its lock: while the test holds it, the first posts stay in flight
            lock (mServer)
            {
                // Both loops start with the first sample and event. The second ones, added while
                // the lock is held, can only go out in a later post.
                lSamples = mConnector.requestSendSamples("r-live", "CUTVR");
                lEvents = mConnector.requestSendEvents("r-live", "CUTVR");
                VulcanOverseer.Samples[0].timestamps.Add(2);
                VulcanOverseer.Samples[0].values.Add(0.7f);
                VulcanOverseer.Samples[0].scores.Add(0);
                VulcanOverseer.Events.Add(new Event { timestamp = 2, description = "second cut" });
            }

            // Stopping both loops and awaiting all four tasks is bounded at 20 seconds, so a loop
            // that never ends fails the test instead of hanging it.
            await Task.WhenAll(mConnector.requestStopSamples("r-live", "CUTVR"), mConnector.requestStopEvents(), lSamples, lEvents).WaitAsync(TimeSpan.FromSeconds(20));

            List<Newtonsoft.Json.Linq.JObject> lSent = mServer.HubMessages["samples"];
            // Timestamps 1 and 2 arrive in order across the messages that are not the end, and the
            // last message carries isResultEnd.
            Assert.Equal(new long[] { 1, 2 }, lSent.Where(m => !(bool)m["isResultEnd"]).SelectMany(m => m["sensors"][0]["timestamps"].Select(t => (long)t)));
            Assert.True((bool)lSent.Last()["isResultEnd"]);
            Assert.Equal(new[] { "first cut", "second cut" }, mServer.HubMessages["events"].SelectMany(m => m["events"].Select(e => (string)e["description"])));
        }

        [Fact]
        public async Task Connector_EndOfResultPostFailing_EndsTheSampleLoopAndFailsTheStop()
        {
            // The server is disposed right after the sample loop starts, so the end-of-result post
            // made by the stop fails. The stop must throw, and the loop task must still finish
            // within 10 seconds.
            VulcanAPI.EventHubBaseURI = mServer.Url;
            VulcanOverseer.Samples.Add(new SensorSamples { tag = "knife", timestamps = new List<long>(), values = new List<float>(), scores = new List<float>() });
            Task lSamples = mConnector.requestSendSamples("r-live", "CUTVR");
            mServer.Dispose();

            await Assert.ThrowsAnyAsync<Exception>(() => mConnector.requestStopSamples("r-live", "CUTVR"));
            await lSamples.WaitAsync(TimeSpan.FromSeconds(10));
        }

        [Fact]
        public void Connector_WithWrongActivationKey_DoesNotInitialize()
        {
            // The licence's key is not accepted, and it carries no organization or product.
            var lConnector = new Vulcan.Com.VulcanConnector(new VulcanLicense { host = mServer.Url, serialNumber = "CUTVR-SIM-0001", activationKey = "wrong" });

            Assert.ThrowsAny<Exception>(() => lConnector.initialize());
        }

        [Fact]
        public void VulcanManager_WithoutValidLicence_DoesNotConnectAndStillCallsBack()
        {
            bool lCalledBack = false;

            // With no valid licence, the callback still runs before LoginSimulator returns, and no
            // connection is made.
            VulcanManager.LoginSimulator(() => lCalledBack = true);

            Assert.True(lCalledBack);
            Assert.False(VulcanManager.VulcanLicenseManager.isLicenseValid());
            Assert.False(VulcanManager.IsConnected);
        }

        [Fact]
        public void VulcanManager_OfflineMode_ReadsTheLearningPathFile()
        {
            bool lCalledBack = false;

            // Offline mode reads the learning path from its file: seven exercises, one of them the
            // NINJA minigame, and a logged user with a last name.
            VulcanManager.InitOfflineMode();
            VulcanManager.GetTraineeLearningPath(() => lCalledBack = true);

            Assert.True(lCalledBack);
            Assert.NotNull(VulcanManager.LoggedUser.lastName);
            Assert.Equal(7, VulcanManager.LearningPath.exercises.Count);
            Assert.Contains(VulcanManager.LearningPath.exercises, e => e.tag == "CUTVR.MINIGAME.NINJA");
        }
    }
}
