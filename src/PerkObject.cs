using UnityEngine;

// The asset name, perkName and dictionaryKeyName must be equal (PerksManager reads all three).
public class PerkObject : ScriptableObject {
    public string perkName;
    public string dictionaryKeyName;
    // Factor per level 0..3.
    public float[] bonus;
}
