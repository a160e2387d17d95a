using System;
using System.IO;
using System.Text;

namespace Vulcan.Utils
{
    public static class Utilities
    {
        public static readonly DateTime REF_UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static string ReadFileContent(string pFilePath)
        {
            if (!File.Exists(pFilePath))
            {
                throw new Exception("File does not exist");
            }
            try
            {
                using (FileStream fs = File.Open(pFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (StreamReader sr = new StreamReader(fs, Encoding.UTF8))
                    {
                        return sr.ReadToEnd();
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not read file : " + pFilePath + " (" + e + ")");
            }
        }

        public static string DecodeBase64(string pBase64String)
        {
            while ((pBase64String.Length % 4) != 0)
            {
                pBase64String += "=";
            }
            return Encoding.UTF8.GetString(Convert.FromBase64String(pBase64String));
        }

        public static DateTime Utc(double pTimeStamp)
        {
            return REF_UNIX_EPOCH.AddSeconds(pTimeStamp);
        }

        public static DateTime Local(double pTimeStamp)
        {
            return Utc(pTimeStamp).ToLocalTime();
        }

        public static DateTime GetDateTimeFromTimestamp(int pTimeStamp)
        {
            return Local(Convert.ToInt32(pTimeStamp));
        }

        public static double GetTimestampDouble(DateTime pDateTime)
        {
            return pDateTime.Subtract(REF_UNIX_EPOCH).TotalSeconds;
        }

        public static string GetTimestamp(DateTime pDateTime)
        {
            return Convert.ToString((int) pDateTime.Subtract(REF_UNIX_EPOCH).TotalSeconds);
        }

        public static long GetTimestampMilliseconds(DateTime pDateTime)
        {
            return Convert.ToInt64(pDateTime.Subtract(REF_UNIX_EPOCH).TotalMilliseconds);
        }

        public static double GetTimestampUtcNow()
        {
            return GetTimestampDouble(DateTime.UtcNow);
        }

        public static long GetTimestampMillisecondsUtcNow()
        {
            return GetTimestampMilliseconds(DateTime.UtcNow);
        }
    }
}
