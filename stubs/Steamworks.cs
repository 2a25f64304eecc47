// Stand-in for the Steam client and its Steamworks bindings, which cannot run here: only the
// members that the game's scripts call. SteamClient holds the signed-in account, whether it owns
// the app and the folder that keeps its cloud files; the overlay prints what it would show.
using System;
using System.IO;
using System.Linq;

namespace Steamworks
{
    //the stand-in client's signed-in account, which tests set
    internal static class SteamClient
    {
        public static ulong steamID = 76561197960265729;
        public static string personaName = Environment.UserName;

        //the account owns no licence for the app unless a test sets it
        public static bool ownsApp;

        //the cloud, one file a cloud file, with "/" in a name as a subfolder
        public static string cloudFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify) + "/SteamCloud";
    }

    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint inAppId)
        {
            m_AppId = inAppId;
        }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong inSteamID)
        {
            m_SteamID = inSteamID;
        }
    }

    public enum EOverlayToStoreFlag
    {
        k_EOverlayToStoreFlag_None
    }

    public static class SteamAPI
    {
        //the game was launched through the client, so no restart is needed
        public static bool RestartAppIfNecessary(AppId_t inAppID)
        {
            return false;
        }

        //the licence check: passes only when the signed-in account owns the app
        public static bool Init()
        {
            return SteamClient.ownsApp;
        }

        public static void Shutdown()
        {
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            return new CSteamID(SteamClient.steamID);
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return SteamClient.personaName;
        }

        public static void ActivateGameOverlayToStore(AppId_t inAppID, EOverlayToStoreFlag inFlag)
        {
            Console.WriteLine("[Steam overlay] store page of app " + inAppID.m_AppId);
        }

        public static void ActivateGameOverlayToWebPage(string inURL)
        {
            Console.WriteLine("[Steam overlay] " + inURL);
        }
    }

    public static class SteamRemoteStorage
    {
        public static bool IsCloudEnabledForAccount()
        {
            return true;
        }

        public static bool IsCloudEnabledForApp()
        {
            return true;
        }

        public static int GetFileCount()
        {
            return FileNames().Length;
        }

        public static string GetFileNameAndSize(int inIndex, out int outSize)
        {
            string name = FileNames()[inIndex];
            outSize = (int)new FileInfo(LocalPath(name)).Length;
            return name;
        }

        public static int FileRead(string inName, byte[] outData, int inSize)
        {
            byte[] data = File.ReadAllBytes(LocalPath(inName));
            int size = Math.Min(inSize, data.Length);
            Array.Copy(data, outData, size);
            return size;
        }

        //writing stamps the file with the current time
        public static bool FileWrite(string inName, byte[] inData, int inSize)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LocalPath(inName)));
            using (FileStream stream = File.Create(LocalPath(inName)))
                stream.Write(inData, 0, inSize);
            return true;
        }

        public static bool FileExists(string inName)
        {
            return File.Exists(LocalPath(inName));
        }

        public static bool FileDelete(string inName)
        {
            if (!FileExists(inName))
                return false;
            File.Delete(LocalPath(inName));
            return true;
        }

        //the last write time in Unix seconds
        public static long GetFileTimestamp(string inName)
        {
            return new DateTimeOffset(File.GetLastWriteTimeUtc(LocalPath(inName))).ToUnixTimeSeconds();
        }

        //the cloud's file names, "/" between folders, in a fixed order
        private static string[] FileNames()
        {
            if (!Directory.Exists(SteamClient.cloudFolder))
                return new string[0];
            return Directory.GetFiles(SteamClient.cloudFolder, "*", SearchOption.AllDirectories)
                .Select(file => Path.GetRelativePath(SteamClient.cloudFolder, file).Replace('\\', '/'))
                .OrderBy(name => name, StringComparer.Ordinal).ToArray();
        }

        private static string LocalPath(string inName)
        {
            return Path.Combine(SteamClient.cloudFolder, inName);
        }
    }
}
