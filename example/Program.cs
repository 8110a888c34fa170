// Starts the game as the Unity player would: `dotnet run --project example -- [writable folder] [--seconds N]`.
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        string writable = Path.Combine(Path.GetTempPath(), "Program-persistent");
        double seconds = 10;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--seconds" && i + 1 < args.Length) seconds = double.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture);
            else writable = args[i];
        }
        Host.Setup(writable);
        Host.CreateScene();
        Host.Run(seconds);
        return 0;
    }
}
