namespace Host
{
    // The start: what the Unity player and its scene files would do.
    public static class Program
    {
        public static void Main(string[] args)
        {
            Scenes.Register(args.Length > 0 && args[0] == "envi");
            UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.Bootstrap);
            StandIn.Console.Run(System.Console.In);
        }
    }
}
