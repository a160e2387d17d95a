using IniParser;
using IniParser.Exceptions;
using IniParser.Model;
using Vulcan.Utils;

namespace Vulcan.Config
{
    public class VulcanConfig
    {
        private static readonly string C_SECTION_LICENSE = "License";

        private static readonly string C_KEY_LICENSE_FILE_PATH = "licenseFilePath";

        private static readonly string C_SECTION_COMMUNICATION = "Communication";

        private static readonly string C_KEY_SCOPE = "scope";

        private static readonly string C_KEY_CLIENT_ID = "clientId";

        private static readonly string C_KEY_CLIENT_SECRET = "clientSecret";

        private static readonly string C_KEY_REALM_NAME = "realmName";

        private static readonly string C_KEY_GRANT_TYPE = "grantType";

        private static readonly string C_SECTION_DATABASE = "Database";

        private static readonly string C_KEY_VULCAN_OFFLINE_LP = "vulcanOfflineLearningPath";

        private FileIniDataParser mIni;

        public string ConfigPath { get; set; }

        public static IniData ConfigData { get; set; }

        public static string LicenseFilePath { get; set; }

        public static string Scope { get; set; }

        public static string ClientId { get; set; }

        public static string ClientSecret { get; set; }

        public static string RealmName { get; set; }

        public static string GrantType { get; set; }

        public static string LearningPathFilePath { get; set; }

        private static VulcanConfig sInstance = null;

        public static VulcanConfig Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new VulcanConfig();
                }
                return sInstance;
            }
        }

        private VulcanConfig()
        {
            this.mIni = new FileIniDataParser();
        }

        public static void SetConfigFilePath(string pPath)
        {
            Instance.ConfigPath = pPath;
            Logger.LogInfo("VulcanConfig : Read " + pPath);
        }

        public static void ReadConfigFile()
        {
            IniData ini_data = Instance.mIni.ReadFile(Instance.ConfigPath);
            ConfigData = ini_data;
            LicenseFilePath = ini_data[C_SECTION_LICENSE][C_KEY_LICENSE_FILE_PATH];
            Scope = ini_data[C_SECTION_COMMUNICATION][C_KEY_SCOPE];
            ClientId = ini_data[C_SECTION_COMMUNICATION][C_KEY_CLIENT_ID];
            ClientSecret = ini_data[C_SECTION_COMMUNICATION][C_KEY_CLIENT_SECRET];
            RealmName = ini_data[C_SECTION_COMMUNICATION][C_KEY_REALM_NAME];
            GrantType = ini_data[C_SECTION_COMMUNICATION][C_KEY_GRANT_TYPE];
            LearningPathFilePath = ini_data[C_SECTION_DATABASE][C_KEY_VULCAN_OFFLINE_LP];
        }
    }
}
