/*
 * Holds the serialisable save state. Profile carries identity, owned vehicles, squads, missions,
 * lock tables and perks; ProfileData holds counters such as currency, experience and perk points;
 * TrainData, RailVehicleData and LocomotiveData are small records. Most collection properties
 * create an empty list on first read, so callers can add items without a null check. The lock
 * tables are sized from GameController's loco and wagon lists whenever they are empty. Player
 * level is derived from playerExperience, with thresholds that double from 1000.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Jalnovio;

[System.Serializable]
public class Profile
    {

    [SerializeField]
    private string m_profileID;
    /// <summary>
    /// Set by Profiles.SaveProfile on every save.
    /// </summary>
    public Profiles.SaveType type;

    /// <summary>
    /// Raised by one on each Profiles.SaveProfile call, retries included, so it counts saves;
    /// MissionPanelInit opens the Missions panel while it is below 3.
    /// </summary>
    [SerializeField]
    private int m_lastSaveID;

    [SerializeField]
    private string m_userName;

    /// <summary>
    /// Written by SaveProfile from local time in the form yyyy/MM/dd HH:mm.
    /// </summary>
    [SerializeField]
    public string saveDate;

    [SerializeField]
    private ProfileData m_profileData;

    [SerializeField]
    private List<TrainData> m_trains;

    [SerializeField]
    private List<LocomotiveData> m_locomotives;

    [SerializeField]
    private List<PlayerRailVehicle> m_playerWagons;

    [SerializeField]
    private List<PlayerRailVehicle> m_playerLocos;

    [SerializeField]
    private PlayerSquad m_playerSquad;

    [SerializeField]
    private List<PlayerSquad> m_playerSquads;

    [SerializeField]
    private List<MissionSlot> m_CurrentMissions;
    [SerializeField]
    public MissionSlot missionNow;
    [SerializeField]
    public int selectedFreightMissionID = -1;

    [SerializeField]
    public PasMission currentPasMission;
    [SerializeField]
    public List<PasMission> pasMissions;
    [SerializeField]
    private bool[] m_locoLockTable;
    [SerializeField]
    private bool[] m_wagonLockTable;

    [SerializeField]
    private Dictionary<string, int> m_perks;

    /// <summary>
    /// Never returns null. An unset ID reads as an empty string, which SaveProfile replaces with a
    /// generated 20-character ID.
    /// </summary>
    public string profileID {
        get {
            return m_profileID != null ? m_profileID : string.Empty;
        }
        set {
            m_profileID = value;
        }
    }

    public int lastSaveID {
        get {
            return m_lastSaveID;
        }
        set {
            m_lastSaveID = value;
        }
    }

    public string userName {
        get {
            return m_userName != null ? m_userName : string.Empty;
        }
        set {
            m_userName = value;
        }
    }

    public ProfileData profileData {
        get {
            if (m_profileData == null) {
                m_profileData = new ProfileData();
            }
            return m_profileData;
        }
        set {
            m_profileData = value;
        }
    }

    public List<TrainData> trains {
        get {
            if (m_trains == null) {
                m_trains = new List<TrainData>();
            }
            return m_trains;
        }
        set {
            m_trains = value;
        }
    }

    public List<LocomotiveData> locomotives {
        get {
            if (m_locomotives == null) {
                m_locomotives = new List<LocomotiveData>();
            }
            return m_locomotives;
        }
        set {
            m_locomotives = value;
        }
    }

    public List<PlayerRailVehicle> playerWagons {
        get {
            if (m_playerWagons == null) {
                m_playerWagons = new List<PlayerRailVehicle>();
            }
            return m_playerWagons;
        }
        set {
            m_playerWagons = value;
        }
    }

    public List<PlayerRailVehicle> playerLocos {
        get {
            if (m_playerLocos == null) {
                m_playerLocos = new List<PlayerRailVehicle>();
            }
            return m_playerLocos;
        }
        set {
            m_playerLocos = value;
        }
    }

    public PlayerSquad playerSquad {
        get {
            if (m_playerSquad == null) {
                m_playerSquad = new PlayerSquad();
            }
            return m_playerSquad;
        }
        set {
            m_playerSquad = value;
        }
    }

    public List<PlayerSquad> playerSquads {
        get {
            if (m_playerSquads == null) {
                m_playerSquads = new List<PlayerSquad>();
            }
            return m_playerSquads;
        }
        set {
            m_playerSquads = value;
        }
    }

    public List<MissionSlot> CurrentMissions {
        get {
            if (m_CurrentMissions == null) {
                m_CurrentMissions = new List<MissionSlot>();
            }
            return m_CurrentMissions;
        }
        set {
            m_CurrentMissions = value;
        }
    }

    /// <summary>
    /// A missing or empty table is rebuilt with one true entry per item in GameController.locoList.
    /// An existing table is kept as it is, even if the list length has changed.
    /// </summary>
    public bool[] locoLockTable {
        get {
            if (m_locoLockTable == null || m_locoLockTable.Length == 0) {
                m_locoLockTable = Enumerable.Repeat(true, Singleton<GameController>.Instance.locoList.Count).ToArray();
            }
            return m_locoLockTable;
        }
        set {
            m_locoLockTable = value;
        }
    }

    /// <summary>
    /// Follows the same rule for wagons, sized from GameController.wagonList.
    /// </summary>
    public bool[] wagonLockTable {
        get {
            if (m_wagonLockTable == null || m_wagonLockTable.Length == 0) {
                m_wagonLockTable = Enumerable.Repeat(true, Singleton<GameController>.Instance.wagonList.Count).ToArray();
            }
            return m_wagonLockTable;
        }
        set {
            m_wagonLockTable = value;
        }
    }

    /// <summary>
    /// Passing previewExp computes the level for that amount instead of the stored experience; -1
    /// selects the stored value. Thresholds double from 1000: level 1 is below 1000, level 2 starts
    /// at 1000, level 3 at 2000, level 4 at 4000. Example: 2500 passes 1000 and 2000, stops at 4000
    /// and returns 3.
    /// </summary>
    public int GetPlayerLevel(int previewExp = -1) {
        int exp = previewExp == -1 ? GetExp() : previewExp;
        int currentLevel = 1;
        int currentMaxExp = 1000;
        while(currentMaxExp <= exp) {
            currentMaxExp *= 2;
            currentLevel++;
        }
        return currentLevel;
    }

    /// <summary>
    /// Returns the fraction of the current level already earned. The loop starts at 0 and turns the
    /// first doubling into 1000. For 2500 the bounds become 2000 and 4000, so the result is (2500 -
    /// 2000) / (4000 - 2000) = 0.25. For 0 the bounds are 0 and 1000 and the result is 0.
    /// </summary>
    public float GetLevelFill(int previewExp = -1) {
        int exp = previewExp == -1 ? GetExp() : previewExp;
        int currentMaxExp = 0;
        int lastMaxExp = 1;
        int maxExp = 1;
        while(currentMaxExp <= exp) {
            lastMaxExp = currentMaxExp;
            currentMaxExp *= 2;
            if (currentMaxExp == 0) currentMaxExp = 1000;
            maxExp = currentMaxExp;
        }
        return 1.0f * (exp - lastMaxExp) / (maxExp - lastMaxExp);
    }

    /// <summary>
    /// Uses the same bounds as GetLevelFill, always from stored experience, and returns the
    /// experience still missing: 4000 - 2500 = 1500 for 2500, or 1000 at zero experience.
    /// </summary>
    public int GetNextLevelExp() {
        int exp = GetExp();
        int currentMaxExp = 0;
        int lastMaxExp = 1;
        int maxExp = 1;
        while (currentMaxExp <= exp) {
            lastMaxExp = currentMaxExp;
            currentMaxExp *= 2;
            if (currentMaxExp == 0) currentMaxExp = 1000;
            maxExp = currentMaxExp;
        }
        return maxExp - exp;
    }

    public int GetExp() {
        return profileData.playerExperience;
    }

	/// <summary>
	/// Unlike the lazily created lists, a missing dictionary is not stored: the getter returns a
	/// new empty one on each read. The setter copies the given dictionary, so later changes to the
	/// caller's instance do not reach the profile, and null becomes an empty dictionary.
	/// </summary>
	public Dictionary<string, int> perks {
		get {
			return m_perks != null ? m_perks : new Dictionary<string, int>();
		}
		set {
			if (value == null) {
				m_perks = new Dictionary<string, int>();
			} else {
				m_perks = new Dictionary<string, int>(value);
			}
		}
	}

    /// <summary>
    /// Every new profile starts with these eight perk keys at level 0. PerksManager.AddPerkPoint
    /// increments an existing entry with the indexer, which throws KeyNotFoundException for a key
    /// that is missing.
    /// </summary>
    public Profile() {
		Dictionary<string, int> newPerks = new Dictionary<string, int>();
		newPerks.Add("Comfort", 0);
		newPerks.Add("Damage", 0);
		newPerks.Add("Fines", 0);
		newPerks.Add("FuelConsumption", 0);
		newPerks.Add("TransportFood", 0);
		newPerks.Add("TransportFuel", 0);
		newPerks.Add("TransportGranular", 0);
		newPerks.Add("TransportPassengers", 0);
		perks = newPerks;
    }
}

[System.Serializable]
public class ProfileData
    {
    [SerializeField]
    private string m_saveDate;

    [SerializeField]
    private int m_totalMinutes;

    [SerializeField]
    private int m_realtimeSeconds;

    [SerializeField]
    private int m_playerExperience;

    [SerializeField]
    private int m_perkPoints;

    /// <summary>
    /// New saves from LoadProfile overwrite coins and gems with the configured start values.
    /// </summary>
    [SerializeField]
    public int coins = 999999888;

    [SerializeField]
    public int gems = 999999888;

    [SerializeField]
    public SemaforState.Signal currentSemaforSignal = SemaforState.Signal.Stop;

    [SerializeField]
    private int m_currentTrain = -1;

    public string saveDate {
        get {
            return m_saveDate != null ? m_saveDate : string.Empty;
        }
        set {
            m_saveDate = value;
        }
    }

    public int totalMinutes {
        get {
            return m_totalMinutes;
        }
        set {
            m_totalMinutes = value;
        }
    }

    public int realtimeSeconds {
        get {
            return m_realtimeSeconds;
        }
        set {
            m_realtimeSeconds = value;
        }
    }

    public int currentTrain {
        get {
            return m_currentTrain;
        }
        set {
            m_currentTrain = value;
        }
    }

    public int playerExperience {
        get {
            return m_playerExperience;
        }
        set {
            m_playerExperience = value;
        }
    }

    public int perkPoints {
        get {
            return m_perkPoints;
        }
        set {
            m_perkPoints = value;
        }
    }
}

[System.Serializable]
public class TrainData
    {

    [SerializeField]
    private List<RailVehicleData> m_railVehicles;

    public List<RailVehicleData> railVehicles {
        get {
            if (m_railVehicles == null) {
                m_railVehicles = new List<RailVehicleData>();
            }
            return m_railVehicles;
        }
        set {
            m_railVehicles = value;
        }
    }
}

[System.Serializable]
public class RailVehicleData
    {

    /// <summary>
    /// Position is nullable, so an unset position can be told apart from Vector3.zero. Rotation
    /// reads as Quaternion.identity while no position is set, even if a rotation was assigned.
    /// </summary>
    [SerializeField]
    private Vector3? m_position;

    [SerializeField]
    private Quaternion m_rotation;

    private RailVehicleObject m_railVehicleObject;

    public Vector3 position {
        get {
            return (m_position != null) ? (Vector3)m_position : Vector3.zero;
        }
        set {
            m_position = value;
        }
    }

    public Quaternion rotation {
        get {
            return m_position != null ? m_rotation : Quaternion.identity;
        }
        set {
            m_rotation = value;
        }
    }

    public RailVehicleObject railVehicleObject {
        get {
            return m_railVehicleObject;
        }
        set {
            m_railVehicleObject = value;
        }
    }

    public RailVehicleData() {
    }

    public RailVehicleData(RailVehicleObject ro) {
        railVehicleObject = ro;
    }
}

[System.Serializable]
public class LocomotiveData
    {
    private LocoObject m_locomotiveObject;
    public LocoObject locomotiveObject {
        get {
            return m_locomotiveObject;
        }
        set {
            m_locomotiveObject = value;
        }
    }
    public LocomotiveData() {
    }

    public LocomotiveData(LocoObject lo) {
        locomotiveObject = lo;
    }
}
