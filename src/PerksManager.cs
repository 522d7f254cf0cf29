/*
 * Reads and raises perk levels stored in the current profile's perks dictionary, and turns them
 * into multipliers taken from the PerkObject assets in perksSO. A perk's factor is its bonus entry
 * at the current level. The named getters below return the global and per-product factors.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Jalnovio;

public class PerksManager : Singleton<PerksManager>
    {

	public List<PerkObject> perksSO;

    /// <summary>
    /// Levels run from 0 to this value, so each PerkObject's bonus array needs at least
    /// maxPerkLevel + 1 entries.
    /// </summary>
    private int maxPerkLevel = 3;

    /* INTERFACE */
    public int GetPerkLevel(string perkName) {
		int level;
		// TryGetValue leaves level at 0 for a missing key, so an unknown perk reads as level 0.
		Singleton<GameController>.Instance.currentProfile.perks.TryGetValue(perkName, out level);
		return level;
	}

    public int GetPerkLevel(PerkObject perkObject)
    {
        int level;
        Singleton<GameController>.Instance.currentProfile.perks.TryGetValue(perkObject.name, out level);
        return level;
    }

    public float GetPerkFactor (string perkName) {
		int level = GetPerkLevel(perkName);
		PerkObject perk = perksSO.FirstOrDefault(n => perkName == n.name);
		if (perk != null) {
			return perk.bonus[level];
		}
		// 1 is the neutral multiplier, returned when no asset matches the name.
		return 1;
	}

    public float GetPerkFactor(PerkObject perkObject)
    {
        int level = GetPerkLevel(perkObject.perkName);
        PerkObject perk = perksSO.FirstOrDefault(n => perkObject.name == n.name);
        if (perk != null)
        {
            return perk.bonus[level];
        }
        return 1;
    }

    public PerkObject GetPerkSO(string perkName)
    {
        foreach (PerkObject p in perksSO)
        {
            // This lookup matches on dictionaryKeyName, not on the asset name.
            if (p.dictionaryKeyName == perkName)
            {
                return p;
            }
        }
        return null;
    }

    public void AddPerkPoint (PerkObject perkObject) {
        int level = GetPerkLevel(perkObject);

        if (level > maxPerkLevel)
        {
            Debug.LogError("Perk level overfill");
            return;
        }

        if (level == maxPerkLevel)
        {
            Debug.LogError("Perk level full");
            return;
        }

        if (Singleton<GameController>.Instance.currentProfile.profileData.perkPoints <= 0)
        {
            Debug.LogError("Out of perk points");
            return;
        }

        // Example: level 2 with 1 point becomes level 3 with 0 points and is autosaved; a further
        // call then stops at the full-level check.
        Singleton<GameController>.Instance.currentProfile.perks[perkObject.dictionaryKeyName]++;
		Singleton<GameController>.Instance.currentProfile.profileData.perkPoints--;
		Profiles.GetInstance().SaveProfile(Singleton<GameController>.Instance.currentProfile, Profiles.SaveType.AUTOSAVE);
	}

	/* GLOBAL FACTORS */
	public float GetFuelConsumptionFactor () {
		return GetPerkFactor("FuelConsumption");
	}

	public float GetDamageFactor () {
		return GetPerkFactor("Damage");
	}

	public float GetComfortFactor () {
		float factor = GetPerkFactor("Comfort");
		Debug.Log ("Comfort Perk Factor: " + factor);
		return factor;
	}

	public float GetFinesFactor () {
		float factor = GetPerkFactor("Fines");
		Debug.Log ("Fines Perk Factor: " + factor);
		return factor;
	}

	public float GetPassengerBonusFactor() {
		return GetPerkFactor("TransportPassengers");
	}

	public float GetProductBonusFactor(ProductObject productSO) {
		// Products without a perk get the neutral factor 1.
		if (productSO.perk == null) return 1;
		string perkName = productSO.perk.dictionaryKeyName;
		return GetPerkFactor(perkName);
	}
}
