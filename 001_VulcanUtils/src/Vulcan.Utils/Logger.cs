using System;
using System.IO;
using Vulcan.Utils;

namespace Vulcan.Utils
{
    public class Logger
    {
        private static Logger sInstance;

        private LoggerSeverityLevel mSeverity;

        public static Logger Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new Logger();
                }
                return sInstance;
            }
        }

        private Logger()
        {
            this.mSeverity = LoggerSeverityLevel.LSL_Logger;
        }

        public static void Dispose()
        {
            if (sInstance != null)
            {
                sInstance = null;
            }
        }

        protected string formatMessage(object pData, LoggerSeverityLevel pSeverity)
        {
            DateTime t = DateTime.Now;
            return "[" + t.ToString("d") + " " + t.TimeOfDay.ToString() + "] - " + pSeverity.ToString() + " - " + ((pData != null) ? pData.ToString() : null);
        }

        public void log(object pData, LoggerSeverityLevel pSeverity)
        {
            if (pSeverity >= this.mSeverity && pData != null)
            {
                // Get formatted message
                string msg = this.formatMessage(pData, pSeverity);

                // Create directory "Logs" if needed
                Directory.CreateDirectory("Logs");
                // Log to file
                try
                {
                    using (StreamWriter sw = File.AppendText("Logs/VulcanComLog.txt"))
                    {
                        sw.WriteLine(msg);
                        sw.Dispose();
                    }
                }
                catch (Exception)
                {
                }

                // Log to console
                Console.WriteLine(msg);
            }
        }

        public static void Log(object pData, LoggerSeverityLevel pSeverity)
        {
            Logger.Instance.log(pData, pSeverity);
        }

        public static void DumpLog(StreamReader pR)
        {
            string line;
            while ((line = pR.ReadLine()) != null)
            {
                Console.WriteLine(line);
            }
        }

        public void logFatal(object pData)
        {
            this.log(pData, LoggerSeverityLevel.LSL_FATAL);
        }

        public void logWarning(object pData)
        {
            this.log(pData, LoggerSeverityLevel.LSL_WARNING);
        }

        public void logError(object pData)
        {
            this.log(pData, LoggerSeverityLevel.LSL_ERROR);
        }

        public void logInfo(object pData)
        {
            this.log(pData, LoggerSeverityLevel.LSL_INFO);
        }

        public void logLogger(object pData)
        {
            this.log(pData, LoggerSeverityLevel.LSL_Logger);
        }

        public static void LogFatal(object pData)
        {
            Logger.Instance.logFatal(pData);
        }

        public static void LogWarning(object pData)
        {
            Logger.Instance.logWarning(pData);
        }

        public static void LogError(object pData)
        {
            Logger.Instance.logError(pData);
        }

        public static void LogInfo(object pData)
        {
            Logger.Instance.logInfo(pData);
        }

        public static void LogLogger(object pData)
        {
            Logger.Instance.logLogger(pData);
        }
    }
}
