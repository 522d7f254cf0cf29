using System;
using Jalnovio;
using UnityEngine;
using UnityEngine.UI;

// One backup in previous/; its file name is the save time in whole seconds (Profiles.SaveProfile).
public class RestorePointItem : MonoBehaviour
{
    public string profileId;
    public string fileName;
    public Text dateLabel;
    public Button button;

    bool wired;

    public void Build()
    {
        if (!wired)
        {
            wired = true;
            button.onClick.AddListener(RestoreClick);
        }
        long seconds;
        // The inverse of Profiles.ConvertToTimestamp, which counts from the epoch taken as local time.
        dateLabel.text = long.TryParse(fileName, out seconds)
            ? new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime().AddSeconds(seconds).ToString("yyyy/MM/dd HH:mm:ss")
            : fileName;
    }

    // The backup becomes the slot's profile and the game goes on from it.
    public void RestoreClick()
    {
        Profile profile = Profiles.GetInstance().LoadProfile(profileId, fileName, true);
        if (profile == null)
        {
            Debug.LogError("Restore point " + fileName + " can't be loaded");
            return;
        }
        profile.profileID = profileId;
        Profiles.GetInstance().SaveProfile(profile, Profiles.SaveType.USERSAVE);
        PlayerPrefs.SetString("SlotId", profileId);
        PlayerPrefs.Save();
        Singleton<GameController>.Instance.SetProfile(profile);
        PanelsManager.Instance.OpenScene("Game");
    }
}
