// Stand-in for the Unity engine, which cannot run here: only the members that the game's scripts
// call. Debug writes to the console, the application is a player whose Quit raises quitting, and
// OpenURL prints the URL it would open in the browser.
using System;

namespace UnityEngine
{
    //base class of the scripts that the engine attaches to objects
    public class MonoBehaviour
    {
    }

    public static class Debug
    {
        public static void Log(string inMessage)
        {
            Console.WriteLine(inMessage);
        }

        public static void LogWarning(string inMessage)
        {
            Console.WriteLine("Warning: " + inMessage);
        }

        public static void LogError(string inMessage)
        {
            Console.WriteLine("Error: " + inMessage);
        }
    }

    public static class Application
    {
        //raised when the player quits
        public static event Action quitting;

        //a player build, never the editor
        public static bool isEditor { get { return false; } }

        //the player's data folder under the user's local application data
        public static string persistentDataPath
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify).Replace('\\', '/') + "/Robo"; }
        }

        public static void Quit()
        {
            quitting?.Invoke();
        }

        public static void OpenURL(string inURL)
        {
            Console.WriteLine("[Browser] " + inURL);
        }
    }
}
