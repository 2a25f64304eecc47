using System;
using System.IO;
using BeauData;
using Robo;
using Robo.Data;
using Steamworks;
using UnityEngine;
using Xunit;

// SteamManager is static and starts once per process, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestHome
{
    //a new HOME with a Documents folder, so MyDocuments and persistentDataPath move into it
    public static string Create()
    {
        string home = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(home + "/Documents");
        Environment.SetEnvironmentVariable("HOME", home);
        return home;
    }
}

public class SteamManagerTests
{
    [Fact]
    public void StartSyncsTheCloudAndQuitUploadsIt()
    {
        string home = TestHome.Create();
        string cloud = home + "/cloud";
        SteamClient.cloudFolder = cloud;
        SteamClient.steamID = 42;
        SteamClient.personaName = "Ann";
        StringWriter console = new StringWriter();
        Console.SetOut(console);

        // Without a licence the start stops at Init and the buttons fall back to the browser.
        File.WriteAllText("steam_appid.txt", "1067220");
        SteamManager.Initialize();
        Assert.False(File.Exists("steam_appid.txt"));
        Assert.Null(SteamManager.GetUserFolderName());
        Assert.Equal(0UL, SteamManager.GetUserID());
        new OpenURLInSteamOverlay().Open("https://example.org/");
        new OpenStoreInSteamOverlay().Open(440);
        Assert.Contains("[Browser] https://example.org/", console.ToString());
        Assert.Contains("[Browser] https://store.steampowered.com/app/440/", console.ToString());

        DateTime stamp = new DateTime(2024, 1, 2, 3, 4, 5);
        foreach (string name in new[] { "Robots/r1.rbt", "Autosaves/a.sav", "RSSystem/s.dat", "DataFiles/d.dat", "PaintThemes/p.thm", "Scripts/L1/s.txt" })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(cloud + "/" + name));
            File.WriteAllText(cloud + "/" + name, "cloud");
            File.SetLastWriteTime(cloud + "/" + name, stamp);
        }
        string documents = home + "/Documents/Robo/Ann";
        Directory.CreateDirectory(documents + "/Autosaves");
        File.WriteAllText(documents + "/Autosaves/a.sav", "local");

        // With the licence the account is mapped to its folder and the cloud comes down.
        SteamClient.ownsApp = true;
        SteamManager.Initialize();
        Assert.Equal(42UL, SteamManager.GetUserID());
        Assert.Equal("Ann", SteamManager.GetUserFolderName());
        ProfileFolderDictionary saved = new ProfileFolderDictionary();
        Serializer.ReadFile(ref saved, IOUtil.SharedDirectory + "/Profiles.dat", Serializer.Format.Binary, null);
        Assert.Equal("Ann", saved.GetFolderNameFromID(42));
        new OpenURLInSteamOverlay().Open("https://example.org/");
        new OpenStoreInSteamOverlay().OpenThisApp();
        Assert.Contains("[Steam overlay] https://example.org/", console.ToString());
        Assert.Contains("[Steam overlay] store page of app 1067220", console.ToString());

        string data = Application.persistentDataPath + "/Ann";
        foreach (string file in new[] { documents + "/Robots/r1/r1.rbt", data + "/RSSystem/s.dat", data + "/d.dat", documents + "/PaintThemes/p.thm", documents + "/Scripts/L1/s.txt" })
        {
            Assert.Equal("cloud", File.ReadAllText(file));
            Assert.Equal(stamp, File.GetLastWriteTime(file));
        }
        Assert.Equal("local", File.ReadAllText(documents + "/Autosaves/a.sav"));

        // At quit newer and new local files go up, .json files never, and a paint theme
        // deleted locally is deleted from the cloud.
        File.Delete(documents + "/PaintThemes/p.thm");
        File.WriteAllText(documents + "/Robots/r1/r2.rbt", "new");
        File.WriteAllText(documents + "/Robots/r1/r1.json", "new");
        Application.Quit();
        Assert.Equal("local", File.ReadAllText(cloud + "/Autosaves/a.sav"));
        Assert.Equal("new", File.ReadAllText(cloud + "/Robots/r2.rbt"));
        Assert.False(File.Exists(cloud + "/Robots/r1.json"));
        Assert.False(File.Exists(cloud + "/PaintThemes/p.thm"));
        Assert.Equal("cloud", File.ReadAllText(cloud + "/Scripts/L1/s.txt"));

        SteamManager.DeleteFileFromCloud("DataFiles/d.dat");
        SteamManager.DeleteFileFromCloud("DataFiles/none.dat");
        Assert.False(File.Exists(cloud + "/DataFiles/d.dat"));
        Assert.Contains("Could not delete: DataFiles/none.dat", console.ToString());
    }
}
