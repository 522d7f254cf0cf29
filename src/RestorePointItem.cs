using System;
using Jalnovio;
using UnityEngine;
using UnityEngine.UI;

// One backup in previous/; its file name is the save time in whole seconds (Profiles.SaveProfile).
public class RestorePointItem : MonoBehaviour {
    public string profileId;
    public string fileName;
    public Text dateLabel;
    public Button button;

    public void Build() {
        button.onClick.AddListener(RestoreClick);
        // The inverse of Profiles.ConvertToTimestamp, which counts from the epoch taken as local time.
        dateLabel.text = new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime().AddSeconds(long.Parse(fileName)).ToString("yyyy/MM/dd HH:mm:ss");
    }

    // The backup becomes the slot's profile and the game goes on from it.
    void RestoreClick() {
        Profile profile = Profiles.GetInstance().LoadProfile(profileId, fileName, true);
        if (profile == null) {
            Debug.LogError("Restore point " + fileName + " can't be loaded");
            return;
        }
        Profiles.GetInstance().SaveProfile(profile, Profiles.SaveType.USERSAVE);
        Singleton<GameController>.Instance.SetProfile(profile);
        PanelsManager.Instance.OpenScene("Game");
    }
}
