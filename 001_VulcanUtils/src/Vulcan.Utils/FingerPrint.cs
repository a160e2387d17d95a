using System;
using System.Diagnostics;
using Vulcan.Utils;

namespace Vulcan.Utils
{
    public class FingerPrint
    {
        private string mValue;

        private static FingerPrint msSingleton;

        private FingerPrint()
        {
            this.mValue = string.Empty;
        }

        public static string Get()
        {
            if (msSingleton == null)
            {
                msSingleton = new FingerPrint();
                msSingleton.initialize();
            }
            return msSingleton.mValue;
        }

        protected void initialize()
        {
            try
            {
                ProcessStartInfo cmd_si = new ProcessStartInfo();
                cmd_si.FileName = Constants.ApplicationDataPath + "/StreamingAssets/Tools/FingerPrint/FingerPrint.exe";
                cmd_si.UseShellExecute = false;
                cmd_si.RedirectStandardOutput = true;
                cmd_si.RedirectStandardError = true;
                cmd_si.CreateNoWindow = true;
                cmd_si.WindowStyle = ProcessWindowStyle.Hidden;
                Process p = new Process();
                Logger.LogInfo("Launching FingerPrint : " + cmd_si.FileName);
                p.StartInfo = cmd_si;
                p.EnableRaisingEvents = true;
                p.Start();
                // To avoid deadlocks, always read the output stream first and then wait.
                while (p.StandardOutput.Peek() > -1)
                {
                    this.mValue += p.StandardOutput.ReadLine();
                }
                p.WaitForExit();
            }
            catch (Exception e)
            {
                Logger.LogError("Fail to initialize FingerPrint - " + e.ToString());
            }
        }
    }
}
