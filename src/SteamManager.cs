using System;
using System.Collections.Generic;
using System.IO;
using Robo.Data;
using UnityEngine;
using BeauData;
using Steamworks;

namespace Robo
{
    //taken from
    //https://partner.steamgames.com/doc/sdk/uploading#AutoCloud
    //https://partner.steamgames.com/doc/features/cloud

    // This file contains all the necessary steam methods for steam integration

    public static class SteamManager
    {
        //file name of the steam_appid.txt
        private static readonly string k_SteamAppIDFilename = "steam_appid.txt";

        //robozzle appID
        public static readonly AppId_t appID = new AppId_t(1067220);

        /// <summary>
        /// Cloud path prefixes; UpdateFilesFromCloud switches on these names without the trailing
        /// slash, so the two must match.
        /// </summary>
        public static readonly string k_RemoteRobotPath = "Robots/";
        public static readonly string k_RemoteAutosavesPath = "Autosaves/";
        public static readonly string k_RemoteDataFilesPath = "DataFiles/";
        public static readonly string k_RemoteRSSystemPath = "RSSystem/";
        public static readonly string k_RemoteScriptsPath = "Scripts/";
        public static readonly string k_RemotePaintThemesPath = "PaintThemes/";

        //profile name dictionary
        private static ProfileFolderDictionary m_foldernames;

        //list of cloud files that need to be verified locally
        //on quitting, if the cloud file does not exist in the local system, the file is deleted from the cloud
        private static HashSet<string> m_filesToVerify;

        //boolean representing if steam api is initialized
        public static bool initialized { get; private set; }       

        //called in app manager at awake
        public static void Initialize()
        {
            // Quit handling is hooked up even when startup fails; OnQuitting checks initialized
            // before doing anything.
            InitializeInternal();
            Application.quitting += OnQuitting;
        }

        //initialize method for steam
        private static void InitializeInternal()
        {
            //delete steam_appid.txt if it exists
            DeleteSteamAppID();

            // Running again once already initialized does nothing apart from the steam_appid.txt
            // check above.
            if (!initialized)
            {
                // exit code if steam restart the application
                try
                {
                    // If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the
                    // Steam client and also launches this game again if the User owns it. This can act as a rudimentary form of DRM.

                    // If this returns true then this application was launched outside of Steam, 
                    // so it restarts the application through Steam and then exits this process.
                    if (SteamAPI.RestartAppIfNecessary(appID))
                    {
                        // The client will start the game again itself, so this process just exits.
                        Debug.LogWarning("[SteamManager] Steam restart app is required. " + appID.m_AppId);
                        Application.Quit();
                        return;
                    }
                }
                catch (DllNotFoundException e)
                { // We catch this exception here, as it will be the first occurrence of it.
                    // The native library failed to load, so nothing can continue and the game
                    // quits.
                    Debug.LogError("[SteamManager] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e);
                    Application.Quit();
                    return;
                }

                // Initializes the Steamworks API.
                // If this returns false then this indicates one of the following conditions:
                // [*] The Steam client isn't running. A running Steam client is required to provide implementations of the various Steamworks interfaces.
                // [*] The Steam client couldn't determine the App ID of game. If you're running your application from the executable or debugger directly then you must have a [code-inline]steam_appid.txt[/code-inline] in your game directory next to the executable, with your app ID in it and nothing else. Steam will look for this file in the current working directory. If you are running your executable from a different directory you may need to relocate the [code-inline]steam_appid.txt[/code-inline] file.
                // [*] Your application is not running under the same OS user context as the Steam client, such as a different user or administration access level.
                // [*] Ensure that you own a license for the App ID on the currently active Steam account. Your game must show up in your Steam library.
                // [*] Your App ID is not completely set up, i.e. in Release State: Unavailable, or it's missing default packages.
                // Valve's documentation for this is located here:
                // https://partner.steamgames.com/doc/sdk/api#initialization_and_shutdown
                initialized = SteamAPI.Init();

                // The game will not run without a working client.
                if (!initialized)
                {
                    Debug.LogWarning("[SteamManager] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.");
                    Application.Quit();
                    return;
                }

                Debug.Log("[SteamManager] Steam initialized successfully.");

                //Initialize all profile data
                InitializeProfileFolderDictionary();
         
                //Download files from cloud
                UpdateFilesFromCloud();
            }

        }

        //handles the initial reading and writing of the Profiles.dat
        private static void InitializeProfileFolderDictionary()
        {
            //Initialize the dictionary
            m_foldernames = new ProfileFolderDictionary();

            //If it already exists, read the file to update the dictionary
            if (File.Exists(IOUtil.SharedDirectory + "/Profiles.dat"))
            {
                // Existing mappings are loaded first, so VerifyUserFolders sees the other accounts
                // that used this machine.
                Serializer.ReadFile<ProfileFolderDictionary>(ref m_foldernames, IOUtil.SharedDirectory + "/Profiles.dat", Serializer.Format.Binary, null);
            }
            
            //overwrite the file, adding new user's data or updating the old data
            if (!Directory.Exists(IOUtil.SharedDirectory))
            {
                // The folder must exist before the write below.
                Directory.CreateDirectory(IOUtil.SharedDirectory);
            }

            //verify the user's info in the dictionary
            m_foldernames.VerifyUserFolders(SteamUser.GetSteamID().m_SteamID);

            //store back in file
            Serializer.WriteFile<ProfileFolderDictionary>(m_foldernames, IOUtil.SharedDirectory + "/Profiles.dat", OutputOptions.None, Serializer.Format.Binary, null);
        }

        //gets the proper profile name directory
        public static string GetUserFolderName()
        {
            // Null before startup has finished; after that it throws if the current id has no
            // entry.
            return m_foldernames?.GetFolderNameFromID(SteamManager.GetUserID());
        }

        //method for deleting the steam_appid.txt
        private static void DeleteSteamAppID()
        {
            // When the game is published, we don't want the steam_appid.txt to exist in the directory.
            if (Application.isEditor)
                return;

            // The relative name is resolved against the current working directory.
            if (File.Exists(k_SteamAppIDFilename))
            {
                try
                {// Exception check if steam_appid.txt fails to delete
                    File.Delete(k_SteamAppIDFilename);
                }
                catch (Exception e)
                {
                    Debug.Log(e.ToString());
                }

                // If it exists check to see if it deleted.
                if (File.Exists(k_SteamAppIDFilename))
                {
                    // If the file can't be deleted the game quits rather than running with it in
                    // place.
                    Debug.LogError("[SteamManager] Could not delete steam_appid.txt!");
                    Application.Quit();
                }

            }
        }        

        //retrieves the steamID
        public static ulong GetUserID()
        {
            // Zero stands for no signed-in account.
            if (initialized)
                return SteamUser.GetSteamID().m_SteamID;
            else
                return 0;
        }

        // OnApplicationQuit gets called too early to shutdown the SteamAPI.
        // And shutdown everything before the application quits
        private static void OnQuitting()
        {
            // Cloud upload has to happen before Shutdown, since remote storage calls need the API
            // running.
            if (initialized)
            {
                UpdateFilesToCloud();

                SteamAPI.Shutdown();
            }
        }

        //method for pulling all the cloud data
        private static void UpdateFilesFromCloud()
        {
            // Created here so UpdateFilesToCloud can use it even when the cloud is off; it then
            // stays empty.
            m_filesToVerify = new HashSet<string>();

            //check if cloud is enabled for user and app
            if (SteamRemoteStorage.IsCloudEnabledForAccount() && SteamRemoteStorage.IsCloudEnabledForApp())
            {
                Debug.Log("[SteamManager] Updating files from cloud");

                string filepath;

                //iterate through all files in the cloud
                for(int i = 0; i < SteamRemoteStorage.GetFileCount();i++)
                {
                    int nReadLength;

                    // The size is used below to size the read buffer exactly.
                    string tempFileName = SteamRemoteStorage.GetFileNameAndSize(i, out nReadLength);

                    //determine the directory path
                    switch (Path.GetDirectoryName(tempFileName))
                    {
                        case "Robots":
                            // Robot files are put in a subfolder named after the file without its
                            // extension.
                            filepath = IOUtil.SteamRobotsDirectory + "/" + Path.GetFileNameWithoutExtension(tempFileName);
                            break;

                        case "Autosaves":
                            filepath = IOUtil.SteamAutosavesDirectory;
                            break;

                        case "RSSystem":
                            filepath = Application.persistentDataPath + IOUtil.ProfileNameDirectory + "/RSSystem";
                            break;

                        case "DataFiles":
                            filepath = Application.persistentDataPath + IOUtil.ProfileNameDirectory;
                            break;

                        case "PaintThemes":
                            filepath = IOUtil.PaintThemeDirectory;
                            // Paint themes and unknown folders are recorded; on quit, the ones
                            // with no local copy are deleted from the cloud.
                            m_filesToVerify.Add(tempFileName);
                            break;

                        default:
                            // Anything else goes under Documents in the profile folder, keeping
                            // its cloud subpath.
                            filepath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments).Replace('\\', '/') + IOUtil.k_DocumentsDirectory + IOUtil.ProfileNameDirectory + "/" + Path.GetDirectoryName(tempFileName);
                            m_filesToVerify.Add(tempFileName);
                            break;
                    }        

                    //check if directory exists, if not create the directories
                    if(!Directory.Exists(filepath))
                    {                       
                        Directory.CreateDirectory(filepath);                       
                    }

                    try
                    {
                        //read the cloud file
                        byte[] fileBuffer = new byte[nReadLength];

                        // Reads the whole file into a buffer sized from GetFileNameAndSize; a
                        // failed or short read skips the file and keeps the local copy.
                        if (SteamRemoteStorage.FileRead(tempFileName, fileBuffer, nReadLength) != nReadLength)
                            throw new IOException("Short read: " + tempFileName);

                        //if file exists in directory, check if we need to override if the cloud
                        //has a more updated file
                        if (File.Exists(filepath + "/" + Path.GetFileName(tempFileName)))
                        {
                            //if the cloud has a more updated file, override it, and update the
                            //write time so it matches for exact time comparison not just precision time
                            if(File.GetLastWriteTime(filepath + "/" + Path.GetFileName(tempFileName)) < IOUtil.UnixTimeStampToDateTime(SteamRemoteStorage.GetFileTimestamp(tempFileName)))
                            {
                                // The cloud copy is newer and replaces the local file.
                                File.WriteAllBytes(filepath + "/" + Path.GetFileName(tempFileName), fileBuffer);
                                // The local write time is set to the cloud timestamp so equal
                                // files compare equal on the next sync and aren't copied back and
                                // forth.
                                File.SetLastWriteTime(filepath + "/" + Path.GetFileName(tempFileName), IOUtil.UnixTimeStampToDateTime(SteamRemoteStorage.GetFileTimestamp(tempFileName)));
                            }
                            
                        }
                        //if the file does not exist in local system, save it and update the write time to match
                        else
                        {
                            // A missing local file is always written from the cloud.
                            File.WriteAllBytes(filepath + "/" + Path.GetFileName(tempFileName), fileBuffer);
                            File.SetLastWriteTime(filepath + "/" + Path.GetFileName(tempFileName), IOUtil.UnixTimeStampToDateTime(SteamRemoteStorage.GetFileTimestamp(tempFileName)));
                        }
                    }
                    catch (IOException e)
                    {
                        // An I/O failure skips only this file.
                        Debug.LogWarning("[SteamManager] Could not upload: " + tempFileName);
                    }
                    
                }
            }
        }
  
        //method for pushing all local data into cloud
        private static void UpdateFilesToCloud()
        {
            // Check if cloud exists for user and app
            if (SteamRemoteStorage.IsCloudEnabledForAccount() && SteamRemoteStorage.IsCloudEnabledForApp())
            {
                Debug.Log("[SteamManager] Updating files to cloud");

                /////Robots//
                
                if (Directory.Exists(IOUtil.SteamRobotsDirectory))
                {
                    //get the level directories
                    var levelDirectories = Directory.GetDirectories(IOUtil.SteamRobotsDirectory);
                    foreach (string dir in levelDirectories)
                    {
                        //get all files in the level directory
                        var filesInDir = Directory.GetFiles(dir);
                        foreach (string file in filesInDir)
                        {
                            //get the file name and check if it is a .json file or not
                            string fileName = Path.GetFileName(file);
                            // .json files are never uploaded.
                            if (!fileName.EndsWith(IOUtil.JSONExt))
                            {
                                try
                                {
                                    //read the local file
                                    var data = File.ReadAllBytes(file);

                                    //if the cloud file already exists, check the file write time
                                    if (SteamRemoteStorage.FileExists(k_RemoteRobotPath + fileName))
                                    {
                                        //if the local file has a more update write time, save it into cloud
                                        if (File.GetLastWriteTime(file) > IOUtil.UnixTimeStampToDateTime(SteamRemoteStorage.GetFileTimestamp(k_RemoteRobotPath + fileName)))
                                            SteamRemoteStorage.FileWrite(k_RemoteRobotPath + fileName, data, data.Length);
                                    }
                                    //otherwise save the local file into cloud
                                    else
                                        SteamRemoteStorage.FileWrite(k_RemoteRobotPath + fileName, data, data.Length);
                                }
                                catch (IOException e)
                                {
                                    // A failed file is skipped and the loop goes on.
                                    Debug.LogWarning("[SteamManager] Could not upload: " + file);
                                }                               
                            }
                        }
                    }
                }
                /////Robots//

                /////Scripts//
                
                if(Directory.Exists(IOUtil.ScriptsDirectory))
                {
                    // Scripts are only uploaded one level deep: files at the top and files in each
                    // direct subfolder.
                    var filesInDir = Directory.GetFiles(IOUtil.ScriptsDirectory);
                    //first, find all files in the local script directory
                    foreach(string file in filesInDir)
                    {
                        //get the file name
                        string fileName = Path.GetFileName(file);
                        try
                        {
                            //get all the local data
                            var data = File.ReadAllBytes(file);

                            //if the cloud has the same file
                            if(SteamRemoteStorage.FileExists(k_RemoteScriptsPath + fileName))
                            {
                                //if the local file has more updated write time, update in cloud
                                if(File.GetLastWriteTime(file) > IOUtil.UnixTimeStampToDateTime(SteamRemoteStorage.GetFileTimestamp(k_RemoteScriptsPath + fileName)))
                                {
                                    // Uploads only when the local file is strictly newer; equal
                                    // times are left alone.
                                    SteamRemoteStorage.FileWrite(k_RemoteScriptsPath + fileName, data, data.Length);
                                }

                                //remove file from set to make sure it does not get deleted after
                                m_filesToVerify.Remove(k_RemoteScriptsPath + fileName);
                                    
                            }
                            else
                            {
                                SteamRemoteStorage.FileWrite(k_RemoteScriptsPath + fileName, data, data.Length);

                                //remove file from set to make sure it does not get deleted after
                                m_filesToVerify.Remove(k_RemoteScriptsPath + fileName);
                            }
                                
                        }
                        catch (IOException e)
                        {
                            Debug.LogWarning("[SteamManager] Could not upload: " + file);
                        }

                    }

                    var levelDirectories = Directory.GetDirectories(IOUtil.ScriptsDirectory);
                    foreach (string dir in levelDirectories)
                    {

                        //access each file in the level directory
                        var filesInLevelDir = Directory.GetFiles(dir);
                        foreach (string file in filesInLevelDir)
                        {
                            //get the file name
                            string fileName = Path.GetFileName(file);
                            try
                            {
                                //get all the local data
                                var data = File.ReadAllBytes(file);

                                //if the cloud has the same file
                                if (SteamRemoteStorage.FileExists(k_RemoteScriptsPath + Path.GetFileName(dir) + "/" + fileName))
                                {
                                    //if the local file has more updated write time, update in cloud
                                    if (File.GetLastWriteTime(file) > IOUtil.UnixTimeStampToDateTime(SteamRemoteStorage.GetFileTimestamp(k_RemoteScriptsPath + Path.GetFileName(dir) + "/" + fileName)))
                                    {
                                        SteamRemoteStorage.FileWrite(k_RemoteScriptsPath + Path.GetFileName(dir) +  "/" + fileName, data, data.Length);
                                    }

                                    //remove file from set to make sure it does not get deleted after
                                    m_filesToVerify.Remove(k_RemoteScriptsPath + Path.GetFileName(dir) + "/" + fileName);

                                }
                                else
                                {
                                    SteamRemoteStorage.FileWrite(k_RemoteScriptsPath + Path.GetFileName(dir) + "/" + fileName, data, data.Length);

                                    //remove file from set to make sure it does not get deleted after
                                    m_filesToVerify.Remove(k_RemoteScriptsPath + Path.GetFileName(dir) + "/" + fileName);
                                }

                            }
                            catch (IOException e)
                            {
                                Debug.LogWarning("[SteamManager] Could not upload: " + file);
                            }
                        }

                        
                    }
                }
                
                /////Scripts//

                /////Autosave//

                if (Directory.Exists(IOUtil.SteamAutosavesDirectory))
                {
                    var filesInDir = Directory.GetFiles(IOUtil.SteamAutosavesDirectory);
                    foreach (string file in filesInDir)
                    {
                        string fileName = Path.GetFileName(file);
                        // Autosaves, RSSystem and DataFiles are not checked against the delete
                        // set, so cloud files missing locally stay.
                        if (!fileName.EndsWith(IOUtil.JSONExt))
                        {
                            try
                            {
                                //read the local file
                                var data = File.ReadAllBytes(file);

                                //if the cloud file already exists, check the file write time
                                if (SteamRemoteStorage.FileExists(k_RemoteAutosavesPath + fileName))
                                {
                                    //if the local file has a more update write time, save it into cloud
                                    if (File.GetLastWriteTime(file) > IOUtil.UnixTimeStampToDateTime(SteamRemoteStorage.GetFileTimestamp(k_RemoteAutosavesPath + fileName)))
                                        SteamRemoteStorage.FileWrite(k_RemoteAutosavesPath + fileName, data, data.Length);
                                }
                                //otherwise save the local file into cloud
                                else
                                    SteamRemoteStorage.FileWrite(k_RemoteAutosavesPath + fileName, data, data.Length);
                            }
                            catch (IOException e)
                            {
                                Debug.LogWarning("[SteamManager] Could not upload: " + file);
                            }
                        }
                    }
                }

                /////Autosave///

                /////RSSystem//

                if (Directory.Exists(UnityEngine.Application.persistentDataPath + IOUtil.ProfileNameDirectory + "/RSSystem"))
                {
                    // RSSystem comes from the current profile folder, so it follows whichever
                    // profile is active.
                    var filesInDir = Directory.GetFiles(UnityEngine.Application.persistentDataPath + IOUtil.ProfileNameDirectory + "/RSSystem");
                    foreach (string file in filesInDir)
                    {
                        string fileName = Path.GetFileName(file);

                        if (!fileName.EndsWith(IOUtil.JSONExt))
                        {
                            try
                            {
                                //read the local file
                                var data = File.ReadAllBytes(file);

                                //if the cloud file already exists, check the file write time
                                if (SteamRemoteStorage.FileExists(k_RemoteRSSystemPath + fileName))
                                {
                                    //if the local file has a more update write time, save it into cloud
                                    if (File.GetLastWriteTime(file) > IOUtil.UnixTimeStampToDateTime(SteamRemoteStorage.GetFileTimestamp(k_RemoteRSSystemPath + fileName)))
                                        SteamRemoteStorage.FileWrite(k_RemoteRSSystemPath + fileName, data, data.Length);
                                }
                                //otherwise save the local file into cloud
                                else
                                    SteamRemoteStorage.FileWrite(k_RemoteRSSystemPath + fileName, data, data.Length);
                            }
                            catch (IOException e)
                            {
                                Debug.LogWarning("[SteamManager] Could not upload: " + file);
                            }
                        }
                    }
                }
                /////RSSystem//

                /////DataFiles

                if (Directory.Exists(UnityEngine.Application.persistentDataPath + IOUtil.ProfileNameDirectory))
                {
                    // Only the top-level files are uploaded; the RSSystem subfolder is handled
                    // above.
                    var filesInDir = Directory.GetFiles(UnityEngine.Application.persistentDataPath + IOUtil.ProfileNameDirectory);
                    foreach (string file in filesInDir)
                    {
                        string fileName = Path.GetFileName(file);

                        if (!fileName.EndsWith(IOUtil.JSONExt))
                        {
                            try
                            {
                                //read the local file
                                var data = File.ReadAllBytes(file);

                                //if the cloud file already exists, check the file write time
                                if (SteamRemoteStorage.FileExists(k_RemoteDataFilesPath + fileName))
                                {
                                    //if the local file has a more update write time, save it into cloud
                                    if (File.GetLastWriteTime(file) > IOUtil.UnixTimeStampToDateTime(SteamRemoteStorage.GetFileTimestamp(k_RemoteDataFilesPath + fileName)))
                                        SteamRemoteStorage.FileWrite(k_RemoteDataFilesPath + fileName, data, data.Length);
                                }
                                //otherwise save the local file into cloud
                                else
                                    SteamRemoteStorage.FileWrite(k_RemoteDataFilesPath + fileName, data, data.Length);
                            }
                            catch (IOException e)
                            {
                                Debug.LogWarning("[SteamManager] Could not upload: " + file);
                            }
                        }
                    }
                }
                /////DataFiles

                /////PaintThemes//
                
                if(Directory.Exists(IOUtil.PaintThemeDirectory))
                {
                    var filesInDir = Directory.GetFiles(IOUtil.PaintThemeDirectory);
                    foreach(string file in filesInDir)
                    {
                        string fileName = Path.GetFileName(file);
                        if(!fileName.EndsWith(IOUtil.JSONExt))
                        {
                            try
                            {
                                //read the local file
                                var data = File.ReadAllBytes(file);

                                //if the cloud file already exists, check the file write time
                                if (SteamRemoteStorage.FileExists(k_RemotePaintThemesPath + fileName))
                                {
                                    //if the local file has a more update write time, save it into cloud
                                    if (File.GetLastWriteTime(file) > IOUtil.UnixTimeStampToDateTime(SteamRemoteStorage.GetFileTimestamp(k_RemotePaintThemesPath + fileName)))
                                    {
                                        SteamRemoteStorage.FileWrite(k_RemotePaintThemesPath + fileName, data, data.Length);
                                    }

                                    //remove the file path from files to be verified
                                    m_filesToVerify.Remove(k_RemotePaintThemesPath + fileName);
                                        
                                }
                                //otherwise save the local file into cloud
                                else
                                {
                                    SteamRemoteStorage.FileWrite(k_RemotePaintThemesPath + fileName, data, data.Length);

                                    //remove the file path from files to be verified
                                    m_filesToVerify.Remove(k_RemotePaintThemesPath + fileName);
                                }
                                    
                            }
                            catch (IOException e)
                            {
                                Debug.LogWarning("[SteamManager] Could not upload: " + file);
                            }
                        }
                    }
                }

                /////PaintThemes/////

                //iterate through all files that need to be verified, if they do not exist in local, delete from cloud
                foreach(string file in m_filesToVerify)
                {
                    // Also deletes cloud files from the Documents folders, because nothing above
                    // ever removes them from the set.
                    SteamRemoteStorage.FileDelete(file);
                }
            }
        }

        //deletes a file from cloud if it exists
        public static void DeleteFileFromCloud(string inFilename)
        {
            // With the cloud off for the account or app this does nothing.
            if (SteamRemoteStorage.IsCloudEnabledForAccount() && SteamRemoteStorage.IsCloudEnabledForApp())
            {
                if (SteamRemoteStorage.FileExists(inFilename))
                    SteamRemoteStorage.FileDelete(inFilename);
                else
                    Debug.LogWarning("[SteamManager] Could not delete: " + inFilename + " because it does not exist in the cloud");
            }

        }

    }
}
