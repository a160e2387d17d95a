/*
 * Exercises the runtime library from the outside, driving its frame-based work by stepping the
 * engine frame by frame and checking results in callbacks, components and files. Each test builds
 * its own state from the fixture: a private temp folder, a persistent data path inside it, a
 * loaded empty scene and a local HTTP file server serving the folder's "served" subfolder.
 * Asynchronous answers are awaited with Until, which advances frames, while timed effects and
 * sounds advance a fixed number of frames. The expected numbers fit steps of 1/60 s, so frame
 * counts below convert to seconds on that basis.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Servers;
using StandIn;
using Torbebex.Falcon.RUNTIME;
using Torbebex.Falcon.RUNTIME.CacheSystem;
using Torbebex.Falcon.RUNTIME.EffectSystem;
using Torbebex.Falcon.RUNTIME.WebServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Net = Torbebex.Falcon.RUNTIME.WebServices.RequestManagerUNet;

namespace Program.Tests
{
    // The Falcon runtime library's jobs on an empty scene: tasks, requests, downloads, cache, effects, sounds, localisation, config file.
    public class RuntimeTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per instance keeps each test's files apart, since xUnit builds a new
        /// instance for every test.
        /// </summary>
        private readonly string mFolder = Path.Combine(Path.GetTempPath(), "RuntimeTests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Serves files under mFolder/served over HTTP; its Url is the base for every download and
        /// request test.
        /// </summary>
        private readonly FileServer mFiles;

        public RuntimeTests()
        {
            // Persistent data is pointed inside the temp folder, so the cache folder and anything
            // else written there is removed by Dispose.
            Engine.PersistentDataPath = Path.Combine(mFolder, "Persistent");
            Engine.RegisterScene("Empty", () => { });
            // An empty registered scene gives every test a blank hierarchy to add its own objects
            // to.
            UnityEngine.SceneManagement.SceneManager.LoadScene("Empty");
            Directory.CreateDirectory(Path.Combine(mFolder, "served"));
            // FreePort supplies a port for the server, so tests do not depend on a fixed number.
            mFiles = new FileServer(HttpStandIn.FreePort(), Path.Combine(mFolder, "served"));
        }

        public void Dispose()
        {
            // The server is stopped before the folder is deleted, because it serves from inside
            // that folder.
            mFiles.Dispose();
            Directory.Delete(mFolder, true);
        }

        // Runs frames until the condition holds: answers come over frames.
        private static void Until(Func<bool> done)
        {
            // The 300-frame cap keeps a failing request from hanging the test; the assert after
            // the loop turns a timeout into a test failure.
            for (int i = 0; i < 300 && !done(); i++)
                Engine.Frame();
            Assert.True(done());
        }

        /// <summary>
        /// Writes a file of the given size to the served folder and returns its bytes for
        /// comparison.
        /// </summary>
        private byte[] Served(string name, int size)
        {
            var bytes = new byte[size];
            // Seeding with the size makes the content repeatable for a given size while differing
            // between sizes.
            new System.Random(size).NextBytes(bytes);
            File.WriteAllBytes(Path.Combine(mFolder, "served", name), bytes);
            return bytes;
        }

        [Fact]
        public void TaskManager_RunsSubTasksOneAfterTheOtherOverFrames_ThenCallsTheEnd()
        {
            var seen = new List<string>();
            string ended = null;
            // The step records its data plus its own frame count; "a" terminates on its second
            // frame, and "b" on its first because of its id.
            Func<AsynchronousTaskManager.cSubItem, int, float, object, AsynchronousTaskManager.eSubTaskReturn> step = (sub, frame, elapsed, data) =>
            {
                seen.Add(data + "" + frame);
                return frame == 2 || sub.id == "b" ? AsynchronousTaskManager.eSubTaskReturn.Terminate : AsynchronousTaskManager.eSubTaskReturn.ContinuToExecute;
            };
            AsynchronousTaskManager.CreateMainTask("steps", true);
            AsynchronousTaskManager.AddSubTask("steps", "a", step, "a");
            AsynchronousTaskManager.AddSubTask("steps", "b", step, "b");
            // The end callback receives the main task's id.
            AsynchronousTaskManager.StartMainTask("steps", id => ended = id);

            // Three frames give a1, a2 and then b1, so "b" starts only after "a" has terminated
            // and each sub-task's frame count restarts at 1.
            Player.Frames(3);
            Assert.Equal(new[] { "a1", "a2", "b1" }, seen);
            Assert.Null(ended);
            // The end callback runs one frame after the last sub-task terminates, and the main
            // task is then removed.
            Player.Frames(1);
            Assert.Equal("steps", ended);
            Assert.False(AsynchronousTaskManager.MainTaskExist("steps"));
        }

        [Fact]
        public void TaskManager_EndsItsTask_AfterACallerStopsAFinishedSubTask_OrMakesAKilledTaskAgain()
        {
            Player.Start();
            var ended = new List<string>();
            AsynchronousTaskManager.CreateMainTask("pair");
            // "quick" terminates on its first frame, and "slow" on its third.
            AsynchronousTaskManager.AddSubTask("pair", "quick", (sub, frame, elapsed, data) => AsynchronousTaskManager.eSubTaskReturn.Terminate);
            AsynchronousTaskManager.AddSubTask("pair", "slow", (sub, frame, elapsed, data) => frame == 3 ? AsynchronousTaskManager.eSubTaskReturn.Terminate : AsynchronousTaskManager.eSubTaskReturn.ContinuToExecute);
            AsynchronousTaskManager.StartMainTask("pair", ended.Add);
            Player.Frames(1);
            // Asking to stop a sub-task that has already terminated must not stop the main task
            // from ending once "slow" is done.
            AsynchronousTaskManager.AskToTerminateSubTask("pair", "quick");
            Player.Frames(4);
            Assert.Equal(new[] { "pair" }, ended);

            AsynchronousTaskManager.CreateMainTask("pair");
            AsynchronousTaskManager.AddSubTask("pair", "long", (sub, frame, elapsed, data) => AsynchronousTaskManager.eSubTaskReturn.ContinuToExecute);
            AsynchronousTaskManager.StartMainTask("pair", ended.Add);
            Player.Frames(1);
            // A killed task does not call its end callback; ended stays at one entry until the new
            // task of the same name ends.
            AsynchronousTaskManager.KillMainTask("pair");
            AsynchronousTaskManager.CreateMainTask("pair");
            AsynchronousTaskManager.AddSubTask("pair", "again", (sub, frame, elapsed, data) => AsynchronousTaskManager.eSubTaskReturn.Terminate);
            // The frame before StartMainTask shows that a created but unstarted task does not run.
            Player.Frames(1);
            AsynchronousTaskManager.StartMainTask("pair", ended.Add);
            Player.Frames(2);
            Assert.Equal(new[] { "pair", "pair" }, ended);
        }

        [Fact]
        public void TaskManager_GoesOnWithEveryTask_WhenASubTaskAddsToItsTaskOrKillsIt()
        {
            Player.Start();
            var ended = new List<string>();
            int ticks = 0;
            AsynchronousTaskManager.CreateMainTask("clock");
            // "clock" counts ticks and terminates on the third, so ticks ends at exactly 3 unless
            // another sub-task changes it.
            AsynchronousTaskManager.AddSubTask("clock", "tick", (sub, frame, elapsed, data) => ++ticks == 3 ? AsynchronousTaskManager.eSubTaskReturn.Terminate : AsynchronousTaskManager.eSubTaskReturn.ContinuToExecute);
            AsynchronousTaskManager.StartMainTask("clock", ended.Add);
            AsynchronousTaskManager.CreateMainTask("grow");
            AsynchronousTaskManager.AddSubTask("grow", "first", (sub, frame, elapsed, data) =>
            {
                // A sub-task added to its own task while that task runs is still executed, and the
                // task ends only after it.
                AsynchronousTaskManager.AddSubTask("grow", "second", (sub2, frame2, elapsed2, data2) => AsynchronousTaskManager.eSubTaskReturn.Terminate);
                return AsynchronousTaskManager.eSubTaskReturn.Terminate;
            });
            AsynchronousTaskManager.StartMainTask("grow", ended.Add);
            AsynchronousTaskManager.CreateMainTask("stop");
            AsynchronousTaskManager.AddSubTask("stop", "self", (sub, frame, elapsed, data) =>
            {
                // The task kills itself from inside a running sub-task; the other tasks must keep
                // going.
                AsynchronousTaskManager.KillMainTask("stop");
                return AsynchronousTaskManager.eSubTaskReturn.Terminate;
            });
            // If "other" ran even once, ticks would exceed 100; the assert that ticks is 3 shows
            // that the killed task's remaining sub-task never ran.
            AsynchronousTaskManager.AddSubTask("stop", "other", (sub, frame, elapsed, data) => { ticks += 100; return AsynchronousTaskManager.eSubTaskReturn.ContinuToExecute; });
            AsynchronousTaskManager.StartMainTask("stop", ended.Add);

            Player.Frames(4);
            Assert.Equal(3, ticks);
            // "grow" ends before "clock", and "stop" never appears because a killed task calls no
            // end callback.
            Assert.Equal(new[] { "grow", "clock" }, ended);
            Assert.False(AsynchronousTaskManager.MainTaskExist("stop") || AsynchronousTaskManager.MainTaskExist("grow"));
        }

        [Fact]
        public void RequestManager_RunsTheQueuedVerbsInTurn_AndCallsEachBackWithItsResultAndBody()
        {
            using var vulcan = new VulcanServer(HttpStandIn.FreePort());
            string url = mFiles.Url + "/notes/a.txt";
            var done = new List<string>();
            // Each callback records verb, result and either the HEAD Content-Length or the
            // response body, so order and content can be checked in one list.
            Net.requestCallback log = r => done.Add(r.mMethod + " " + r.mResult + " "
                + (r.mMethod == Net.eMethod.HEAD ? r.www.GetResponseHeader("Content-Length") : r.www.downloadHandler?.text));

            // The requests are queued in this order against one URL, and each depends on the
            // previous one: PUT stores "hello", GET reads it, HEAD reports its 5 bytes, DELETE
            // removes it, and the last GET fails.
            Net.PUT(url, "hello", null, log, null);
            Net.GET(url, null, log, null);
            Net.HEAD(url, null, log, null);
            Net.DELETE(url, null, log, null);
            Net.GET(url, null, log, null);
            // The POST sends its dictionary as form fields to a token endpoint on a second server,
            // and the answer is expected to be JSON starting with an access_token field.
            Net.POST(vulcan.Url + "/auth/realms/vulcan/protocol/openid-connect/token", new Dictionary<string, string>
            {
                ["grant_type"] = "password", ["client_id"] = "cutvr-simulator", ["client_secret"] = "cutvr-simulator-secret",
                ["username"] = "CUTVR-SIM-0001", ["password"] = "stand-in-activation-0001"
            }, null, log, null);
            Until(() => done.Count == 6);

            // Complete results for PUT and DELETE carry an empty body, which is why those strings
            // end in a space.
            Assert.Equal(new[] { "PUT Complete ", "GET Complete hello", "HEAD Complete 5", "DELETE Complete ", "GET Error " }, done.Take(5));
            Assert.StartsWith("POST Complete {\"access_token\":", done[5]);
        }

        [Fact]
        public void Requests_WithoutAWebRequestEndAsErrors_AndOnesStoppedBeforeTheirTurnNeverStart()
        {
            string url = mFiles.Url + "/notes/b.txt";
            var done = new List<string>();
            Net.requestCallback log = r => done.Add(r.mMethod + " " + r.mResult);

            // Stopped while still queued, this request reports Aborded and is never started.
            Net.cRequest stopped = Net.GET(url, null, log, null);
            stopped.Stop();
            // A PUT with a null body ends as Error.
            Net.PUT(url, (string)null, null, log, null);
            Net.PUT(url, "hello", null, log, null);
            Until(() => done.Count == 3);
            // The three results arrive in queue order even though the first two never reach the
            // server.
            Assert.Equal(new[] { "GET Aborded", "PUT Error", "PUT Complete" }, done);
            Assert.False(stopped.mStarted);

            // The older RequestManager follows the same rule: a request stopped before Process is
            // called does not start.
            RequestManager.cRequest legacy = RequestManager.AddRequest(url, null);
            legacy.Stop();
            RequestManager.Process();
            Assert.False(legacy.mStarted);
        }

        [Fact]
        public void Download_WholeFile_ThenACutDownloadResumesByRangeToTheSameBytes()
        {
            // 300000 bytes makes the resumed half a large transfer rather than a single small
            // read.
            byte[] source = Served("blob.bin", 300000);
            string url = mFiles.Url + "/blob.bin", dest = Path.Combine(mFolder, "down", "blob.bin");
            var results = new List<eRequestResult>();

            // The first download, without resume, fetches the whole file through memory.
            FileRequestManager.FileDownloadByMemory(url, dest, false, (res, err) => results.Add(res), null);
            Until(() => results.Count == 1);
            Assert.Equal(source, File.ReadAllBytes(dest));

            // Truncating to the first 120000 bytes simulates a cut download; with resume set, the
            // stream download has to fetch from byte 120000 to the end and append it.
            File.WriteAllBytes(dest, source.Take(120000).ToArray());
            FileRequestManager.FileDownloadByStream(url, dest, true, (res, err) => results.Add(res), null);
            Until(() => results.Count == 2);
            Assert.Equal(new[] { eRequestResult.Complete, eRequestResult.Complete }, results);
            Assert.Equal(source, File.ReadAllBytes(dest));
        }

        [Fact]
        public void Download_ResumeIsAnError_WhenTheSizeProbeFails()
        {
            string dest = Path.Combine(mFolder, "gone.bin");
            // An existing partial file makes the stream download try to resume.
            File.WriteAllBytes(dest, new byte[10]);
            eRequestResult? result = null;

            // gone.bin is not served, so the size probe that resume depends on fails and the
            // download reports Error.
            FileRequestManager.FileDownloadByStream(mFiles.Url + "/gone.bin", dest, true, (res, err) => result = res, null);
            Until(() => result != null);

            Assert.Equal(eRequestResult.Error, result);
        }

        [Fact]
        public void Download_InTwoRangedChunksAppended_GivesTheSameBytes()
        {
            byte[] source = Served("parts.bin", 5000);
            string url = mFiles.Url + "/parts.bin", dest = Path.Combine(mFolder, "parts.bin");
            byte[] first = null;
            Net.eRequestResult? second = null;

            // The first part covers offset 0 with length 2000 and returns its bytes to the
            // callback.
            Net.DownloadPartFile(url, 0, 2000, (res, bytes, err) => first = bytes, null);
            Until(() => first != null);
            File.WriteAllBytes(dest, first);
            // This overload appends to dest instead of returning bytes; offset 2000 and length
            // 3000 cover the rest of the 5000-byte file.
            Net.DownloadPartFile(url, dest, 2000, 3000, (res, err) => second = res, null);
            Until(() => second != null);

            Assert.Equal(Net.eRequestResult.Complete, second);
            Assert.Equal(source, File.ReadAllBytes(dest));
        }

        [Fact]
        public void Download_ToAPathThatCannotBeOpened_IsAnError()
        {
            Served("blob.bin", 3000);
            // dest is made a directory, so it cannot be opened as a file for writing.
            string dest = Path.Combine(mFolder, "taken");
            Directory.CreateDirectory(dest);
            eRequestResult? result = null;

            FileRequestManager.FileDownloadByStream(mFiles.Url + "/blob.bin", dest, false, (res, err) => result = res, null);
            Until(() => result != null);

            Assert.Equal(eRequestResult.Error, result);
        }

        [Fact]
        public void FileSize_IsReadFromTheServer()
        {
            Served("blob.bin", 4321);
            (bool, ulong, bool)? size = null;

            // The callback receives success, the length and a third flag, which is true for this
            // server.
            Net.GetFileSize(mFiles.Url + "/blob.bin", (ok, length, ranges) => size = (ok, length, ranges));
            Until(() => size != null);

            Assert.Equal((true, 4321UL, true), size);
        }

        [Fact]
        public void FileSize_QueryStoppedBeforeItEnds_IsAFailure()
        {
            Served("blob.bin", 4321);
            var sizes = new List<(bool, ulong, bool)>();

            Net.cRequest running = Net.GetFileSize(mFiles.Url + "/blob.bin", (ok, length, ranges) => sizes.Add((ok, length, ranges)));
            // One frame lets the first size query get under way before it is stopped.
            Engine.Frame();
            running.Stop();
            // This query is stopped at once, before any frame runs.
            Net.GetFileSize(mFiles.Url + "/blob.bin", (ok, length, ranges) => sizes.Add((ok, length, ranges))).Stop();

            // Both failures are checked without running another frame, so Stop calls the callback
            // at once with false, 0 and false.
            Assert.Equal(new[] { (false, 0UL, false), (false, 0UL, false) }, sizes);
        }

        [Fact]
        public void Cache_StoresBytesUnderAUrlInThePlayersCacheFolder_ServesThemFromDiskAfterARestart_AndDropsAMissingFile()
        {
            const string url = "http://cdn.example/img.png";
            // Clearing the private static "ensured" flag lets Init run again as on a fresh start,
            // so reloading from disk is tested without a new process.
            Action restart = () =>
            {
                typeof(Cache).GetField("ensured", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
                Cache.Init();
            };
            restart();
            Cache.AddItem(url, new byte[] { 1, 2, 3 });
            Cache.SaveAll();
            // The cache folder is "Caches" beside the persistent data folder, mFolder/Caches, and
            // not inside it.
            Assert.Equal(Path.Combine(mFolder, "Caches"), Path.GetDirectoryName(Path.GetFullPath(Cache.GetItemPath(url))));
            restart();
            Assert.Equal(new byte[] { 1, 2, 3 }, Cache.GetItemBytes(url));

            // Deleting the file behind an entry makes GetItemBytes return null, and after the next
            // Init the entry is gone.
            File.Delete(Cache.GetItemPath(url));
            Assert.Null(Cache.GetItemBytes(url));
            restart();
            Assert.False(Cache.HasItem(url));
        }

        [Fact]
        public void HelperFile_CopiesIntoAFolderWhoseNameHasADot()
        {
            // The dest folder "v1.2" does not exist yet, and its name contains a dot, so Copy has
            // to create the folder and not take it for a file.
            string orig = Path.Combine(mFolder, "a.txt"), dest = Path.Combine(mFolder, "v1.2", "a.txt");
            File.WriteAllText(orig, "a");

            Torbebex.Falcon.RUNTIME.IO.HelperFile.Copy(orig, dest, false);

            Assert.Equal("a", File.ReadAllText(dest));
        }

        [Fact]
        public void Effects_RunTheirCourseOverSimulatedTime_WithTheirEasing()
        {
            var go = new GameObject("Fx", typeof(RectTransform), typeof(Image), typeof(EffectsPro));
            EffectsPro fx = go.GetComponent<EffectsPro>();
            var counted = new List<float>();
            var quick = new List<float>();
            float processed = 0f;
            bool quickEnded = false, chained = false;

            // After 0.25 s, 15 steps of 1/60 s after the start frame, a linear 1 s fade-out leaves
            // alpha at 1 - 0.25 = 0.75.
            fx.StartEffect(eEffectType.FadeOut, 1f, EffectBase.eAmortissement.Linear, null);
            // SmoothInOut at t = 0.25 gives (1 - cos(pi * 0.25)) / 2, the value checked after 16
            // frames.
            fx.StartEffect(eEffectType.JustCount, 1f, EffectBase.eAmortissement.SmoothInOut, (tr, value, prev, frame) => { counted.Add(value); return true; });
            // JustProcess stops when its callback returns false, here once elapsed reaches 0.5 s,
            // so processed stays near 0.5 even though the duration is 1 s.
            fx.StartEffect(eEffectType.JustProcess, 1f, EffectBase.eAmortissement.Linear, (tr, elapsed, prev, frame) => { processed = elapsed; return elapsed < 0.5f; });
            // The quick effect runs from 0 to 100 over 1 s with SmoothOut; at t = 0.25 that is 100
            // * sin(pi/2 * 0.25) = 100 * sin(pi/8).
            EffectsPro.QuickStartEffect("q", 0f, 1f, EffectBase.eAmortissement.SmoothOut, 0f, 100f, null, (data, value, tr, progress) => quick.Add(value), data => quickEnded = true);
            fx.CreateTaskEffect("chain");
            // The chained task's single count of 0.5 s finishes well within the 66 frames, so its
            // end callback sets chained.
            fx.AddEffectOnTask("chain", "count", eEffectType.JustCount, 0f, 0.5f, EffectBase.eAmortissement.Linear, null);
            fx.StartTaskEffect("chain", () => chained = true);

            Player.Frames(16);
            Assert.Equal(0.75f, go.GetComponent<Image>().color.a, 3);
            Assert.Equal((1f - Mathf.Cos(Mathf.PI / 4f)) / 2f, counted.Last(), 3);
            Assert.Equal(100f * Mathf.Sin(Mathf.PI / 8f), quick.Last(), 2);
            // After 50 more frames every effect has passed its 1 s duration and is checked at its
            // exact end value.
            Player.Frames(50);
            Assert.Equal(0f, go.GetComponent<Image>().color.a);
            Assert.Equal(1f, counted.Last());
            Assert.InRange(processed, 0.49f, 0.52f);
            Assert.Equal(100f, quick.Last());
            Assert.True(quickEnded && chained);
        }

        [Fact]
        public void CrossFade_WaitsItsWaitThenFadesForItsDuration_AndFadesBackFromWhereItIs()
        {
            var go = new GameObject("Fade", typeof(MeshRenderer), typeof(EffectsPro));
            var material = new Material(Shader.Find("CrossFade"));
            go.GetComponent<Renderer>().sharedMaterial = material;
            EffectsPro fx = go.GetComponent<EffectsPro>();

            // The first float is a 0.2 s wait before the 1 s fade; after 43 frames, 42 steps of
            // 1/60 s give 0.7 s, and 0.7 - 0.2 = 0.5, the middle of the range.
            fx.StartEffect(eEffectType.CrossFadeAB, 0.2f, 1f, EffectBase.eAmortissement.Linear, null);
            Player.Frames(43);
            Assert.InRange(material.GetFloat("_Power"), 0.4f, 0.6f);
            Player.Frames(40);
            Assert.Equal(1f, material.GetFloat("_Power"));

            // Fading back starts from the current _Power of 1; 31 frames give 0.5 s, hence about
            // 0.5, and after 62 frames it reaches 0.
            fx.StartEffect(eEffectType.CrossFadeBA, 1f, EffectBase.eAmortissement.Linear, null);
            Player.Frames(31);
            Assert.InRange(material.GetFloat("_Power"), 0.4f, 0.6f);
            Player.Frames(31);
            Assert.Equal(0f, material.GetFloat("_Power"));
        }

        [Fact]
        public void CrossFade_FromHalfway_EndsAtFullInHalfItsDuration_AndAQuickEffectStoppedByHandCallsItsEnd()
        {
            Player.Start();
            var go = new GameObject("Fade", typeof(MeshRenderer), typeof(EffectsPro));
            var material = new Material(Shader.Find("CrossFade"));
            // Starting _Power at 0.5 means the fade covers only the remaining half at its normal
            // rate.
            material.SetFloat("_Power", 0.5f);
            go.GetComponent<Renderer>().sharedMaterial = material;
            bool ended = false;

            go.GetComponent<EffectsPro>().StartEffect(eEffectType.CrossFadeAB, 1f, EffectBase.eAmortissement.Linear, null);
            EffectBase quick = EffectsPro.QuickStartEffect("byHand", 0f, 1f, EffectBase.eAmortissement.Linear, 0f, 10f, null, null, data => ended = true);
            Player.Frames(16);
            // After 0.25 s the fade has moved 0.25 from 0.5 to 0.75, so it reaches 1 at 0.5 s,
            // before the 32 frames are up.
            Assert.Equal(0.75f, material.GetFloat("_Power"), 3);
            // Terminating a quick effect by hand calls its end callback at once, before any
            // further frame.
            quick.Terminate();
            Assert.True(ended);
            Player.Frames(16);
            Assert.Equal(1f, material.GetFloat("_Power"));
        }

        [Fact]
        public void Sounds_PlayByName_AndCallBackAtTheClipsEnd()
        {
            // 44100 samples at 44100 Hz make a one-second clip, about 60 frames.
            AudioClip clip = AudioClip.Create("Bip", 44100, 1, 44100, false);
            Engine.Resources["Sounds/Bip"] = clip;
            // SoundsManager.Init looks up its sources in this GAME/BRUITAGES tree, and the child's
            // name matches the enum value played below.
            var bruitages = new GameObject("BRUITAGES");
            bruitages.transform.SetParent(new GameObject("GAME").transform);
            var bell = new GameObject("Clochette_2D", typeof(AudioSource));
            bell.transform.SetParent(bruitages.transform);
            bell.GetComponent<AudioSource>().clip = clip;
            SoundsManager.Init();
            string ended = null;

            AudioManager.PlaySound("Sounds/Bip", false);
            SoundsManager.Play(SoundsManager.eSound.Clochette_2D, s => ended = s);
            // At 58 frames the clip is just short of one second and still playing; five more
            // frames pass its end.
            Player.Frames(58);
            Assert.True(AudioManager.isPlaying("Sounds/Bip") && SoundsManager.IsPLaying(SoundsManager.eSound.Clochette_2D));
            Assert.Null(ended);
            Player.Frames(5);
            Assert.False(AudioManager.isPlaying("Sounds/Bip") || SoundsManager.IsPLaying(SoundsManager.eSound.Clochette_2D));
            // The end callback receives the sound's name as a string.
            Assert.Equal("Clochette_2D", ended);
        }

        [Fact]
        public void Sounds_FadeDownGradually_PlayAgainAfterTheirObjectWent_AndThe3DPoolLastsAcrossScenes()
        {
            Player.Start();
            // 22050 samples at 44100 Hz make a half-second clip, 30 frames.
            AudioClip clip = AudioClip.Create("Hum", 22050, 1, 44100, false);
            Engine.Resources["Sounds/Hum"] = clip;
            var speaker = new GameObject("Speaker");
            // AudioManager.Process runs after every frame because the fade advances there and not
            // on the frame alone.
            Action<int> frames = n =>
            {
                for (int i = 0; i < n; i++)
                {
                    Player.Frames(1);
                    AudioManager.Process();
                }
            };

            AudioManager.CreateSound("Sounds/Hum", clip, speaker);
            AudioManager.SetLoop("Sounds/Hum", true);
            AudioManager.PlaySound("Sounds/Hum", false);
            AudioManager.FadeTo("Sounds/Hum", 0f, 1f);
            frames(30);
            // Thirty frames are half of the 1 s fade to 0, so the volume is 0.5.
            Assert.Equal(0.5f, AudioManager.GetObject("Sounds/Hum").GetComponent<AudioSource>().volume, 2);
            UnityEngine.Object.Destroy(speaker);
            frames(1);
            // After the speaker it was created on is destroyed, the sound can still be played by
            // name.
            AudioManager.PlaySound("Sounds/Hum", false);
            Assert.True(AudioManager.isPlaying("Sounds/Hum"));

            AudioManager.Init();
            // Six scene loads with 20 3D sounds each check that the pool survives scene changes
            // and still plays all 20 at full spatial blend.
            for (int scene = 0; scene < 6; scene++)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("Empty");
                Player.Frames(1);
                for (int i = 0; i < 20; i++)
                    AudioManager.Play3DSound("Sounds/Hum", new Vector3(i, 0, 0), 1f, 10f);
                Assert.Equal(20, UnityEngine.Object.FindObjectsOfType<AudioSource>().Count(s => s.clip == clip && s.isPlaying && s.spatialBlend == 1));
                // 31 frames outlast the half-second clip, so each batch has finished before the
                // next scene loads.
                Player.Frames(31);
            }
        }

        [Fact]
        public void Localisation_ReadsItsLanguageFile_AndSwitchesLanguage()
        {
            // The language file has [Language] sections, lines starting with // as comments, and
            // key = value pairs; the $ in the English value is shown as a space.
            Engine.Resources["lang"] = new TextAsset(Encoding.UTF8.GetBytes("[English]\n// greetings\nhello = Hello$world\n[French]\nhello = Bonjour\n"));
            // Clearing initDone makes the next read parse the resource again instead of keeping
            // earlier state.
            Localisation.initDone = false;
            var text = new GameObject("Greeting", typeof(RectTransform), typeof(LocalizeText));
            text.GetComponent<LocalizeText>().localizationCode = "hello";

            Localisation.ReadLanguage("English");
            // One frame lets LocalizeText apply the text for its code.
            Player.Frames(1);
            Assert.Equal("Hello world", text.GetComponent<Text>().text);
            Localisation.SetLang("French");
            Player.Frames(1);
            Assert.Equal("Bonjour", text.GetComponent<Text>().text);
        }

        public class Settings
        {
            /// <summary>
            /// This default is what ConfigFile writes when it creates a missing file.
            /// </summary>
            public string serverIp = "https://api.platform-c.example/";
        }

        [Fact]
        public void ConfigFile_CreatesItsXml_AndLoadsWhatWasSaved()
        {
            string path = Path.Combine(mFolder, "cfg", "Settings.cfg");
            var config = new ConfigFile<Settings>(path) { mData = new Settings() };

            // Loading from a path that does not exist creates the file and its folder, writing
            // mData as XML.
            config.LoadSettingsFile();
            Assert.Contains("<serverIp>https://api.platform-c.example/</serverIp>", File.ReadAllText(path));
            config.mData.serverIp = "http://127.0.0.1:5000/";
            config.SaveSettingsFile();
            var again = new ConfigFile<Settings>(path) { mData = new Settings() };
            again.LoadSettingsFile();

            Assert.Equal("http://127.0.0.1:5000/", again.mData.serverIp);
            // The constructor alone loads an existing file into mData.
            Assert.Equal("http://127.0.0.1:5000/", new ConfigFile<Settings>(path).mData.serverIp);
            string fresh = Path.Combine(mFolder, "cfg", "Fresh.cfg");
            // For a missing file, the constructor alone creates it with the default values.
            new ConfigFile<Settings>(fresh);
            Assert.Contains("<serverIp>https://api.platform-c.example/</serverIp>", File.ReadAllText(fresh));
        }
    }
}
