using System.Linq;

namespace Host
{
    // The start: what the Unity player and its scene files would do. Arguments: envi (the EnVi build), hub (its launcher hub
    // authorizes it), HOST=PORT (a fixed host of the code sent to that port of 127.0.0.1).
    public static class Program
    {
        public static void Main(string[] args)
        {
            EnViUIScene.UseHub = args.Contains("hub");
            foreach (string[] mapping in args.Where(a => a.Contains('=')).Select(a => a.Split('=')))
                UnityEngine.Networking.UnityWebRequest.HostPorts[mapping[0]] = int.Parse(mapping[1]);
            Scenes.Register(args.Contains("envi"));
            UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.Bootstrap);
            StandIn.Console.Run(System.Console.In);
        }
    }
}
