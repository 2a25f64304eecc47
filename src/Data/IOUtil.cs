using System;
using System.IO;
using UnityEngine;

namespace Robo.Data
{
    //folders and file helpers of the game's saved data
    public static class IOUtil
    {
        //folder under Documents that holds the profile folders
        public static readonly string k_DocumentsDirectory = "/Robo";

        //extension of the files that are never uploaded to the cloud
        public static readonly string JSONExt = ".json";

        //the signed-in account's profile folder, to be appended to a root
        public static string ProfileNameDirectory { get { return "/" + SteamManager.GetUserFolderName(); } }

        //data shared by every profile on this machine
        public static string SharedDirectory { get { return Application.persistentDataPath + "/Shared"; } }

        //the profile folder under Documents
        private static string DocumentsProfileDirectory
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments).Replace('\\', '/') + k_DocumentsDirectory + ProfileNameDirectory; }
        }

        public static string SteamRobotsDirectory { get { return DocumentsProfileDirectory + "/Robots"; } }
        public static string SteamAutosavesDirectory { get { return DocumentsProfileDirectory + "/Autosaves"; } }
        public static string ScriptsDirectory { get { return DocumentsProfileDirectory + "/Scripts"; } }
        public static string PaintThemeDirectory { get { return DocumentsProfileDirectory + "/PaintThemes"; } }

        //replaces each character that a file name cannot hold with '_'
        public static string ValidateFileName(string inName)
        {
            foreach (char invalid in Path.GetInvalidFileNameChars())
                inName = inName.Replace(invalid, '_');
            return inName;
        }

        //local time, as File.GetLastWriteTime gives it
        public static DateTime UnixTimeStampToDateTime(long inTimeStamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(inTimeStamp).LocalDateTime;
        }
    }
}
