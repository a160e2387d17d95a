/*
 * Tests three things: reading the ini configuration into VulcanConfig's static settings, how the
 * licence manager handles a missing or tampered licence file, and how Logger appends to its log
 * file. Each test instance captures the static settings in its field initialisers before the test
 * body runs. Tests that need files write them into a fresh temp directory. Dispose writes every
 * captured value back and deletes that directory. Log checks read only the bytes appended after a
 * recorded length, so older log content cannot satisfy or spoil them.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Vulcan.Config;
using Vulcan.License;
using Vulcan.Utils;
using Xunit;

namespace Program.Tests
{
    // VulcanConfig, Constants and Logger are static: these tests share one collection and put back what they change.
    [Collection("VulcanStatics")]
    public class VulcanUtilsTests : IDisposable
    {
        /// <summary>
        /// The path is relative, so it resolves against the process's current directory; LogLength
        /// and LogSince both read this file.
        /// </summary>
        private const string LogFile = "Logs/VulcanComLog.txt";

        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own directory, which Dispose
        /// removes recursively.
        /// </summary>
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "VulcanUtilsTests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initialisers run before the constructor and the test body, so these hold the
        /// values from before any change this test makes.
        /// </summary>
        private readonly string mDataPath = Constants.ApplicationDataPath;
        private readonly string mLicensePath = VulcanConfig.LicenseFilePath;
        private readonly string mScope = VulcanConfig.Scope;
        private readonly string mClientId = VulcanConfig.ClientId;
        private readonly string mClientSecret = VulcanConfig.ClientSecret;
        private readonly string mRealm = VulcanConfig.RealmName;
        private readonly string mGrantType = VulcanConfig.GrantType;
        private readonly string mLearningPath = VulcanConfig.LearningPathFilePath;
        private readonly IniParser.Model.IniData mConfigData = VulcanConfig.ConfigData;
        private readonly string mConfigPath = VulcanConfig.Instance.ConfigPath;

        public VulcanUtilsTests()
        {
            Directory.CreateDirectory(mDir);
        }

        public void Dispose()
        {
            // Restoring every captured static keeps later tests in the shared collection on the
            // original configuration.
            Constants.ApplicationDataPath = mDataPath;
            VulcanConfig.LicenseFilePath = mLicensePath;
            VulcanConfig.Scope = mScope;
            VulcanConfig.ClientId = mClientId;
            VulcanConfig.ClientSecret = mClientSecret;
            VulcanConfig.RealmName = mRealm;
            VulcanConfig.GrantType = mGrantType;
            VulcanConfig.LearningPathFilePath = mLearningPath;
            VulcanConfig.ConfigData = mConfigData;
            VulcanConfig.Instance.ConfigPath = mConfigPath;
            // The recursive delete also removes the ini and licence files the tests wrote.
            Directory.Delete(mDir, true);
        }

        [Fact]
        public void ReadConfigFile_SetsEveryKey()
        {
            // Keys sit under three sections, and each key is checked against its own VulcanConfig
            // property.
            string ini = Path.Combine(mDir, "vulcan.ini");
            File.WriteAllText(ini,
                "[License]\nlicenseFilePath=License/vulcan.lic\n" +
                "[Communication]\nscope=openid\nclientId=simulator\nclientSecret=s3cret\nrealmName=vulcan\ngrantType=password\n" +
                "[Database]\nvulcanOfflineLearningPath=Offline/lp.json\n");

            VulcanConfig.SetConfigFilePath(ini);
            VulcanConfig.ReadConfigFile();

            Assert.Equal("License/vulcan.lic", VulcanConfig.LicenseFilePath);
            Assert.Equal("openid", VulcanConfig.Scope);
            Assert.Equal("simulator", VulcanConfig.ClientId);
            Assert.Equal("s3cret", VulcanConfig.ClientSecret);
            Assert.Equal("vulcan", VulcanConfig.RealmName);
            Assert.Equal("password", VulcanConfig.GrantType);
            Assert.Equal("Offline/lp.json", VulcanConfig.LearningPathFilePath);
            // The parsed ini data is exposed too, so one raw section/key lookup is checked
            // alongside the properties.
            Assert.Equal("vulcan", VulcanConfig.ConfigData["Communication"]["realmName"]);
        }

        [Fact]
        public void LicenseManager_WithoutFile_IsNone()
        {
            // ApplicationDataPath points at the empty temp directory, where "missing.lic" was
            // never written.
            Constants.ApplicationDataPath = mDir;
            VulcanConfig.LicenseFilePath = "missing.lic";
            // The length is taken before the manager is built, so only lines logged by the
            // constructor or the checks are searched.
            long logStart = LogLength();

            VulcanLicenseManager manager = new VulcanLicenseManager();

            Assert.False(manager.isLicenseValid());
            Assert.Null(manager.getLicense());
            Assert.Contains("License validity -> NONE", LogSince(logStart));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LicenseManager_TamperedFile_IsNotValid(bool pWellFormed)
        {
            // This default, used when pWellFormed is false, is not valid base64 text.
            string content = "not a licence at all";
            if (pWellFormed)
            {
                // A licence-shaped file whose signature and key are garbage
                var decoded = new DecodedLicense
                {
                    serializedLicense = JsonConvert.SerializeObject(new VulcanLicense { serialNumber = "SN-1", hwKey = "HW" }),
                    signature = Convert.ToBase64String(Encoding.UTF8.GetBytes("garbage signature")),
                    xmlPublicKey = "garbage key"
                };
                // The file is the base64 of the JSON of DecodedLicense, matching the well-formed
                // layout, so only the signature and key content is bad.
                content = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(decoded)));
            }
            File.WriteAllText(Path.Combine(mDir, "vulcan.lic"), content);
            Constants.ApplicationDataPath = mDir;
            VulcanConfig.LicenseFilePath = "vulcan.lic";

            VulcanLicenseManager manager = new VulcanLicenseManager();

            Assert.False(manager.isLicenseValid());
            Assert.Null(manager.getLicense());
        }

        [Fact]
        public void Logger_AppendsLineToLogFile()
        {
            string message = "VulcanUtilsTests " + Guid.NewGuid();
            long logStart = LogLength();

            Logger.LogWarning(message);

            // The expected fragment runs from the closing bracket of the line prefix through the
            // level tag to the unique message.
            Assert.Contains("] - LSL_WARNING - " + message, LogSince(logStart));
        }

        private static long LogLength()
        {
            // Returns 0 when no log exists yet, so LogSince then reads from the start.
            return File.Exists(LogFile) ? new FileInfo(LogFile).Length : 0;
        }

        // Text appended to the log since the given length (other writers may share the file)
        private static string LogSince(long pStart)
        {
            // FileShare.ReadWrite lets this read open the file while another writer may still hold
            // it open.
            using (FileStream fs = new FileStream(LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // Skipping to pStart leaves out everything written before the test's recorded
                // length.
                fs.Seek(pStart, SeekOrigin.Begin);
                using (StreamReader sr = new StreamReader(fs, Encoding.UTF8))
                {
                    return sr.ReadToEnd();
                }
            }
        }
    }
}
