using UnityEngine;

// Values live in PlayerPrefs, so they persist and are read fresh on every call.
public class GameSettings {
    static GameSettings instance;

    public static GameSettings GetInstance() {
        if (instance == null) {
            instance = new GameSettings();
        }
        return instance;
    }

    public float GetSoundValue() {
        return PlayerPrefs.GetFloat("SoundValue", 1f);
    }

    public void SetSoundValue(float value) {
        PlayerPrefs.SetFloat("SoundValue", value);
        PlayerPrefs.Save();
    }

    public float GetMusicValue() {
        return PlayerPrefs.GetFloat("MusicValue", 1f);
    }

    public void SetMusicValue(float value) {
        PlayerPrefs.SetFloat("MusicValue", value);
        PlayerPrefs.Save();
    }

    // "km" or "miles"; there is no units control in this code, the value is read as stored.
    public string GetUnits() {
        return PlayerPrefs.HasKey("Units") ? PlayerPrefs.GetString("Units") : "km";
    }
}
