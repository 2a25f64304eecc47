using System.Collections.Generic;
using System.IO;
using BeauData;
using Robo;
using Steamworks;
using UnityEngine;
using Xunit;

public class ProfileFolderDictionaryTests
{
    private static void Verify(ProfileFolderDictionary inFolders, ulong inID, string inPersonaName)
    {
        SteamClient.personaName = inPersonaName;
        inFolders.VerifyUserFolders(inID);
    }

    [Fact]
    public void VerifyUserFoldersRenamesAdoptsAndSuffixes()
    {
        // A fresh HOME moves both roots into an empty temporary folder, so no folders from earlier
        // runs can be adopted.
        string documents = TestHome.Create() + "/Documents/Robo/";
        string data = Application.persistentDataPath + "/";
        ProfileFolderDictionary folders = new ProfileFolderDictionary();
        Verify(folders, 1, "Ann");
        Directory.CreateDirectory(documents + "Ann");
        Directory.CreateDirectory(data + "Ann");

        // A renamed display name moves the folder under both roots.
        Verify(folders, 1, "Bea");
        Assert.Equal("Bea", folders.GetFolderNameFromID(1));
        Assert.True(Directory.Exists(documents + "Bea") && Directory.Exists(data + "Bea"));
        Assert.False(Directory.Exists(documents + "Ann") || Directory.Exists(data + "Ann"));

        // A folder on disk that no known account holds is adopted.
        Directory.CreateDirectory(documents + "Cy");
        Verify(folders, 2, "Cy");
        Assert.Equal("Cy", folders.GetFolderNameFromID(2));

        // Taking a name that another account holds suffixes both accounts' folders with their ids.
        Verify(folders, 2, "Bea");
        Assert.Equal("Bea-1", folders.GetFolderNameFromID(1));
        Assert.Equal("Bea-2", folders.GetFolderNameFromID(2));
        // Only Bea-1 is checked under both roots, because Cy only ever had a Documents folder.
        Assert.True(Directory.Exists(documents + "Bea-1") && Directory.Exists(data + "Bea-1") && Directory.Exists(documents + "Bea-2"));
        Assert.False(Directory.Exists(documents + "Bea") || Directory.Exists(documents + "Cy"));
    }

    [Fact]
    public void ProfilesFileReadsBackTheMapAndUnknownIdsThrow()
    {
        string path = TestHome.Create() + "/Profiles.dat";
        ProfileFolderDictionary folders = new ProfileFolderDictionary();
        Verify(folders, 1, "Ann");
        Verify(folders, 2, "Bob");
        Serializer.WriteFile(folders, path, OutputOptions.None, Serializer.Format.Binary, null);

        ProfileFolderDictionary read = new ProfileFolderDictionary();
        Serializer.ReadFile(ref read, path, Serializer.Format.Binary, null);
        Assert.Equal("Ann", read.GetFolderNameFromID(1));
        Assert.Equal("Bob", read.GetFolderNameFromID(2));
        // An id that was never verified throws instead of yielding null.
        Assert.Throws<KeyNotFoundException>(() => read.GetFolderNameFromID(3));
    }
}
