/*
 * Keeps loaded profiles in memory by ID and reads and writes them through MGFile. Each save goes
 * to "<id>/profile" and is copied to "<id>/previous/<seconds>" as a backup. The space-separated
 * profilesIDs PlayerPrefs key lists the stored profiles, and Init or Reinit fill the dictionary
 * from it. One instance from GetInstance serves all callers. Static events report the start, end
 * and error of a save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Jalnovio;

public class Profiles {
    public delegate void GameSaveStartAction();

    public delegate void GameSaveEndAction();

    public delegate void GameSaveErrorAction(string message);

    public static event GameSaveStartAction OnGameSaveStart;

    public static event GameSaveEndAction OnGameSaveEnd;

    public static event GameSaveErrorAction OnGameSaveError;

    private static Profiles instance;

    public enum SaveType {
        AUTOSAVE,
        USERSAVE,
        CLOUD
    }
    public static char delimiter = ' ';

    private static System.Random random = new System.Random();
    private Dictionary<string, Profile> profiles = new Dictionary<string, Profile>();
    /// <summary>
    /// Counts ES2InvalidDataException failures across all SaveProfile calls and is reset to 0 when
    /// it reaches 3.
    /// </summary>
    private int failCount;

    public static Profiles GetInstance() {
        if (instance == null) {
            instance = new Profiles();
        }
        return instance;
    }

    public void Init() {
        if (PlayerPrefs.HasKey("profilesIDs") && PlayerPrefs.GetString("profilesIDs").Length > 0) {
            string[] pIDs = PlayerPrefs.GetString("profilesIDs").Split(delimiter).ToArray();
            for (int i = 0; i < pIDs.Length; i++) {
                Profile profile = LoadProfile(pIDs[i]);
                // Unreadable profiles and repeated IDs are skipped, so the first loaded copy of an
                // ID wins.
                if (profile == null || profiles.ContainsKey(profile.profileID)) {
                    continue;
                }
                profiles.Add(profile.profileID, profile);
            }
        }
    }

    public void Reinit() {
        profiles.Clear();
        Init();
    }

    public Profile LoadProfile(string profileId, string fileName = "profile", bool isRestore = false) {
        Profile profile = new Profile();
        String path = profileId + "/" + fileName;
        // Restores read from the previous folder, where fileName is a backup name as listed by
        // GetPreviousList.
        if (isRestore) {
            path = profileId + "/previous/" + fileName;
        }
        try {
            // Any exception is logged and becomes a null result, which Init and LoadProfile.Load
            // treat as a missing or broken save.
            profile = MGFile.EasyLoad<Profile>(path + "?tag=profile", false);
        } catch (Exception e) {
            Debug.LogError(">> Load Profile Error! - " + e.Message + " " + e.Source + " " + e.HelpLink);
            return null;
        }
        return profile;
    }

    public bool SaveProfile(Profile profile, SaveType type) {
        if (OnGameSaveStart != null) {
            OnGameSaveStart();
        }
        try {
            if (profile.profileID == null || profile.profileID == string.Empty) {
                profile.profileID = GenerateProfileID(20);
            }

            // Each call, including each retry below, raises lastSaveID by one before writing.
            profile.lastSaveID++;
            if (!profiles.ContainsKey(profile.profileID)) {
                profiles.Add(profile.profileID, profile);
            }
            profile.type = type;
            profile.saveDate = DateTime.Now.ToString("yyyy/MM/dd HH:mm");
            MGFile.EasySave<Profile>(profile, profile.profileID + "/profile?tag=profile", false);
            // The backup is named by the current second, so two saves within the same second share
            // one backup name.
            int unixTimestamp = (int)(ConvertToTimestamp(System.DateTime.Now));
            MGFile.EasyCopy(profile.profileID + "/profile", profile.profileID + "/previous/" + unixTimestamp);
            // The list is rebuilt from the dictionary, which holds this profile after the Add
            // above, so GetProfilesIDsMerged is never given an empty sequence here.
            PlayerPrefs.SetString("profilesIDs", GetProfilesIDsMerged());
            if (OnGameSaveEnd != null) {
                OnGameSaveEnd();
            }
            Singleton<GameEvents>.Instance.GameSaved();
        } catch (ES2InvalidDataException) {
            // Example: the first failure raises the count to 1 and the second to 2, each deleting
            // the stored file and retrying. The third reaches 3, resets the count and returns
            // false without raising OnGameSaveError.
            failCount++;
            if (failCount >= 3) {
                failCount = 0;
                return false;
            }
            //save probably corrupted, delete and save new one
            MGFile.EasyDelete(profile.profileID + "/profile");
            return SaveProfile(profile, type);
        } catch (Exception e) {
            if (OnGameSaveError != null) {
                OnGameSaveError(e.Message);
            }
            return false;
        }
        return true;
    }

    public void SaveProfileToCloud(Profile _profile) {
        if (_profile != null) {
            // useCloud is switched on only for the cloud write and the stored cloud ID, then
            // switched off again.
            MGPlayerPrefs.useCloud = true;
            MGFile.EasySaveCloud<Profile>(_profile, _profile.profileID);
            MGPlayerPrefs.SetString("profileCloudID", _profile.profileID);
            MGPlayerPrefs.useCloud = false;
        }
    }

    public Profile LoadProfileCloud() {
        if (MGPlayerPrefs.GetString("profileCloudID") != null) {
            MGPlayerPrefs.useCloud = true;
            Profile profile = MGFile.EasyLoadCloud<Profile>(MGPlayerPrefs.GetString("profileCloudID"));
            if (profile != null) {
                // The cloud copy gets a fresh ID, so it is saved as a new local profile beside any
                // existing one; useCloud is switched off before that local save.
                profile.profileID = GenerateProfileID(20);
                MGPlayerPrefs.useCloud = false;
                SaveProfile(profile, SaveType.CLOUD);
                Reinit();
                return profile;
            } else {
                MGPlayerPrefs.useCloud = false;
            }
        }
        return null;
    }

    public List<string> GetPreviousList(string profileId) {
        List<string> files = new List<string>();
        string path = Application.persistentDataPath + "/" + profileId + "/previous/";
        if (Directory.Exists(path)) {
            DirectoryInfo dir = new DirectoryInfo(path);
            FileInfo[] info = dir.GetFiles("*.*");
            foreach (FileInfo f in info) {
                files.Add(f.Name);
            }
        }
        // Oldest first, as UIRestoreProfile expects; not every file system lists by name.
        files.Sort(StringComparer.Ordinal);
        // Ordinal order matches numeric order only while all backup names have the same number of
        // digits.
        return files;
    }

    private double ConvertToTimestamp(DateTime value) {
        // The Unix epoch is converted to local time, so both sides of the subtraction are local
        // and the span is the seconds since the epoch; SaveProfile casts it to int.
        TimeSpan span = (value - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime());
        return span.TotalSeconds;
    }

    public Profile GetProfileByID(string profileID) {
        if (profiles.ContainsKey(profileID)) {
            return profiles[profileID];
        }
        return null;
    }

    public List<Profile> GetProfilesList() {
        return profiles.Select(item => item.Value).ToList();
    }

    public List<string> GetProfilesID() {
        return profiles.Select(item => item.Key).ToList();
    }

    public String GetProfilesIDsMerged() {
        // Joins the IDs with a space to match delimiter. Aggregate throws
        // InvalidOperationException when no profiles are loaded.
        return GetProfilesID().Aggregate((current, next) => current + " " + next);
    }

    /// <summary>
    /// Deletes only the stored files; the dictionary and the profilesIDs list stay as they are.
    /// </summary>
    public void DeleteProfile(Profile profile) {
        MGFile.EasyDelete(profile.profileID);
    }

    /// <summary>
    /// Removes the profile named by SlotId: clears that key, drops every listed ID that contains it
    /// as a substring, and deletes its files. The in-memory dictionary is left as it is.
    /// </summary>
    public static void  DeleteProfile() {
        string profileId = PlayerPrefs.GetString("SlotId");
        if (!string.IsNullOrEmpty(profileId)) {
            PlayerPrefs.DeleteKey("SlotId");
            if (PlayerPrefs.HasKey("profilesIDs") && PlayerPrefs.GetString("profilesIDs").Length > 0) {
                List<string> pIDs = PlayerPrefs.GetString("profilesIDs").Split(delimiter).ToList();
                // Walking backwards keeps RemoveAt from shifting entries that are still to be
                // checked.
                for (int i = pIDs.Count - 1; i >= 0; i--) {
                    if (pIDs[i].Contains(profileId)) {
                        pIDs.RemoveAt(i);
                    }
                }
                PlayerPrefs.SetString("profilesIDs", string.Join(delimiter.ToString(), pIDs.ToArray()));
            }
            MGFile.EasyDelete(profileId);
        }
    }

    /// <summary>
    /// Draws each of the length characters independently from 26 capital letters and 10 digits,
    /// using the shared Random.
    /// </summary>
    public static string GenerateProfileID(int length) {
        return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length)
                  .Select(s => s[random.Next(s.Length)]).ToArray());
    }
}
