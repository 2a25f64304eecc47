/*
 * Keeps a map from Steam user IDs to profile folder names, saved and loaded by one Serialize
 * method that flattens the map into a list of ID and name pairs. SteamManager reads the saved map,
 * calls VerifyUserFolders with the current user's ID, then writes the map back out.
 * VerifyUserFolders compares the stored name with the current Steam persona name and renames
 * folders under both the documents directory and Unity's persistent data path, so users with the
 * same name get distinct folders. GetFolderNameFromID then reads the result.
 */
using System.Collections.Generic;
using BeauData;
using Robo.Data;

namespace Robo
{
    //Dictionary for connecting the steamID with the profile name
    public class ProfileFolderDictionary : ISerializedObject, ISerializedVersion
    {
        //pair struct to store the steamID and folderName in cloud so it can be verified
        private struct Pair : ISerializedObject, ISerializedVersion
        {
            public ulong steamID;
            public string folderName;

            public ushort Version { get { return 1; } }

            public Pair(ulong inSteamID, string inFolderName)
            {
                steamID = inSteamID;
                folderName = inFolderName;
            }

            public void Serialize(Serializer ioSerializer)
            {
                ioSerializer.Serialize("SteamID", ref steamID);
                ioSerializer.Serialize("folderName", ref folderName);
            }
        }

        //the dictionary of steamID and folderName
        private Dictionary<ulong, string> m_folderNameDict;

        //constructor
        public ProfileFolderDictionary()
        {
            m_folderNameDict = new Dictionary<ulong, string>();
        }

        //version number
        public ushort Version { get { return 1; } }

        //serializer
        public void Serialize(Serializer ioSerializer)
        {
            //convert dictionary to a list of pairs
            List < Pair > pairs = new List<Pair>();

            // The loop after ObjectArray copies whatever the list holds back into the map. On a
            // read this adds the stored pairs to any entries already present; on a write it leaves
            // the map unchanged.
            foreach(var pair in m_folderNameDict)
                pairs.Add(new Pair(pair.Key, pair.Value));

            //serialize the list
            ioSerializer.ObjectArray("map", ref pairs);

            //covert back to dictionary if deserializing
            foreach (var pair in pairs)
                m_folderNameDict[pair.steamID] = pair.folderName;
        }

        //retrieves the folder name given a steamID
        public string GetFolderNameFromID(ulong inID)
        {
            // The indexer throws KeyNotFoundException for an ID with no entry, so
            // VerifyUserFolders must have run for this ID first.
            return m_folderNameDict[inID];
        }

        //verifies if the folder names in locally is the same as in the dictionary
        //and renames the folders if it is different
        public void VerifyUserFolders(ulong inID)
        {
            string oldFolderName;
            // The persona name, cleaned by ValidateFileName, is the target folder name. It is
            // checked under two roots, the documents directory and persistentDataPath, and each
            // root is moved on its own.
            string newFolderName = IOUtil.ValidateFileName(Steamworks.SteamFriends.GetPersonaName());                                       

            string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments).Replace('\\', '/') + IOUtil.k_DocumentsDirectory + "/";
            string localDataPath = UnityEngine.Application.persistentDataPath + "/";

            // For the first user ever, only the name is recorded and no folders are touched.
            if (m_folderNameDict.Count == 0)
            {
                m_folderNameDict[inID] = newFolderName;
                return;
            }

            if(m_folderNameDict.TryGetValue(inID, out oldFolderName))
            {
                // If the name is unchanged, there is nothing to do.
                if(oldFolderName != newFolderName)
                {
                    // If neither root has a folder with the new name, the old folders are simply
                    // renamed to it.
                    if(!(System.IO.Directory.Exists(localDataPath + newFolderName) || System.IO.Directory.Exists(documentsPath + newFolderName)))
                    {
                        if (System.IO.Directory.Exists(localDataPath + oldFolderName) && !System.IO.Directory.Exists(localDataPath + newFolderName))
                            System.IO.Directory.Move(localDataPath + oldFolderName, localDataPath + newFolderName);

                        if (System.IO.Directory.Exists(documentsPath + oldFolderName) && !System.IO.Directory.Exists(documentsPath + newFolderName))
                            System.IO.Directory.Move(documentsPath + oldFolderName, documentsPath + newFolderName);

                        m_folderNameDict[inID] = newFolderName;
                    }
                    else
                    {
                        // Zero marks that no entry maps to the new name. If several entries do,
                        // the last one found wins.
                        ulong otherID = 0;

                        foreach(var pair in m_folderNameDict)
                        {
                            if (pair.Value == newFolderName)
                                otherID = pair.Key;
                        }

                        // The folder exists but no user claims it, so this user takes it over as
                        // it is.
                        if(otherID == 0)
                        {
                            m_folderNameDict[inID] = newFolderName;
                            return;
                        }

                        // Both users get the name plus their own ID. Example: with persona Ann,
                        // this ID 5 stored as Bob, and ID 7 stored as Ann, folder Ann becomes
                        // Ann-7 and Bob becomes Ann-5.
                        if (System.IO.Directory.Exists(localDataPath + newFolderName) && !System.IO.Directory.Exists(localDataPath + newFolderName + "-" + otherID))
                            System.IO.Directory.Move(localDataPath + newFolderName, localDataPath + newFolderName + "-" + otherID);

                        if (System.IO.Directory.Exists(documentsPath + newFolderName) && !System.IO.Directory.Exists(documentsPath + newFolderName + "-" + otherID))
                            System.IO.Directory.Move(documentsPath + newFolderName, documentsPath + newFolderName + "-" + otherID);

                        if (System.IO.Directory.Exists(localDataPath + oldFolderName) && !System.IO.Directory.Exists(localDataPath + newFolderName + "-" + inID))
                            System.IO.Directory.Move(localDataPath + oldFolderName, localDataPath + newFolderName + "-" + inID);

                        if (System.IO.Directory.Exists(documentsPath + oldFolderName) && !System.IO.Directory.Exists(documentsPath + newFolderName + "-" + inID))
                            System.IO.Directory.Move(documentsPath + oldFolderName, documentsPath + newFolderName + "-" + inID);

                        m_folderNameDict[inID] = newFolderName + "-" + inID;
                        m_folderNameDict[otherID] = newFolderName + "-" + otherID;
                    }
                }    
            }
            else
            {
                // For a new user, a name with no folder in either root is taken directly.
                if(!(System.IO.Directory.Exists(localDataPath + newFolderName) || System.IO.Directory.Exists(documentsPath + newFolderName)))
                {
                    m_folderNameDict[inID] = newFolderName;
                    return;
                }

                ulong otherID = 0;

                foreach (var pair in m_folderNameDict)
                {
                    if (pair.Value == newFolderName)
                        otherID = pair.Key;
                }

                if (otherID == 0)
                {
                    m_folderNameDict[inID] = newFolderName;
                    return;
                }

                // Only the other user's folders are renamed here. This user is mapped to the name
                // plus their ID without any folder being moved.
                if (System.IO.Directory.Exists(localDataPath + newFolderName) && !System.IO.Directory.Exists(localDataPath + newFolderName + "-" + otherID))
                    System.IO.Directory.Move(localDataPath + newFolderName, localDataPath + newFolderName + "-" + otherID);

                if (System.IO.Directory.Exists(documentsPath + newFolderName) && !System.IO.Directory.Exists(documentsPath + newFolderName + "-" + otherID))
                    System.IO.Directory.Move(documentsPath + newFolderName, documentsPath + newFolderName + "-" + otherID);

                m_folderNameDict[inID] = newFolderName + "-" + inID;
                m_folderNameDict[otherID] = newFolderName + "-" + otherID;
            }
            
        }

    }
}
