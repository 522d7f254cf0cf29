using UnityEngine;

// Values live in PlayerPrefs, so they persist and are read fresh on every call.
public class GameSettings {
    static readonly GameSettings instance = new GameSettings();

    public static GameSettings GetInstance() {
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

    // "km" or "miles"; no control in this code sets it, so it is read as stored.
    public string GetUnits() {
        return PlayerPrefs.GetString("Units", "km");
    }
}
