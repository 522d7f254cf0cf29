/*
 * Drives the mission-picking panel. It lists either passenger or freight missions for one station
 * at a time, lets the player step between stations, and turns a chosen list entry into an active
 * mission. Opening or resuming shows the freight list when the squad has freight wagons and the
 * passenger list otherwise. Each Display method clears the shared list container, builds item
 * prefabs and links them back to this panel. Item clicks store the choice in pasMission or
 * freightMission and clear the other; SelectMissionClick then runs a check method whose modal Yes
 * button calls the matching Select method.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using Jalnovio;
using System.Linq;

public class UIMissions : SimplePanel
{
    public UIWorkshop uIsquadGarage;
    public RectTransform missionsListContainer;
    public ToggleGroup toggleGroup;
    public RectTransform missionPasItemPrefab;
    public RectTransform missionFreightItemPrefab;
    public RectTransform modalButtonPrefab;
    public RectTransform modalGrayButtonPrefab;
	public Animator passengerTabs;
	public RectTransform selectMissionButton;
    public RectTransform prevCityButton;
    public RectTransform nextCityButton;
    public UIText MissionPointNameUI;
	public RectTransform noMissionButton;
	private PasMission pasMission;
	private MissionSlot freightMission;
    public ScrollRect missionsScrollRect;
	/// <summary>
	/// Passenger missions shown for the current station; DisplayPasMissions clears and refills it,
	/// and AllMissionsAvailable reads it.
	/// </summary>
	private List<PasMission> allPassMissions = new List<PasMission>();
    private List<MissionSlot> slots = new List<MissionSlot>();
    /// <summary>
    /// Freight slots of the current station in display order, rebuilt on every
    /// DisplayFreightMissions call.
    /// </summary>
    private List<MissionSlot> sortedSlots = new List<MissionSlot>();
    private float scrollRectReturnSpeed = 0.3f;
	/// <summary>
	/// Freight station index used whenever FirstPasMission is neither 0 nor 3; the current index
	/// starts at the same value.
	/// </summary>
	int startFreightMissionPointIndex = 5;
    int currentPasMissionPointIndex;
    int currentFreightMissionPointIndex = 5;
	/// <summary>
	/// Tells NextPointClick and PrevPointClick which station list to cycle; each Display method
	/// sets it for its own mode.
	/// </summary>
	bool pasMissionMode = false;
    LTDescr currentLT = null;
    
    public override void Open(Dictionary<string, object> panelParams = null)
    {
        base.Open(panelParams);
        ShowPanel();
    }

    public override void Resume()
    {
        // Resuming reopens through the base class and rebuilds the list from scratch, as Open
        // does.
        base.Open();
        ShowPanel();
    }

    public override void Pause()
    {
        // Pause and Close share the same teardown, which also resets the game state to NotSet.
        HidePanel();
        base.Close();
    }

    public override void Close()
    {
        HidePanel();
        base.Close();
    }

    private void HidePanel()
    {
        GameEvents.Instance.GameStateChange(GameController.GameState.NotSet);
        gameObject.SetActive(false);
    }

    private void ShowPanel()
    {
        // A squad with at least one freight wagon starts on the freight list; -1 lets the Display
        // method pick the station nearest the world origin.
        if (GameController.Instance.currentProfile.playerSquad.GetFreightWagonCount() > 0) {
            DisplayFreightMissions(-1);
        } else {
            DisplayPasMissions(-1);
        }
        EnableSelectMissionButton(false);
        GameEvents.Instance.GameStateChange(GameController.GameState.Missions);
        // The station arrows appear only when FirstPasMission is 0, which is also what
        // PlayerPrefs.GetInt returns for a key that was never saved.
        prevCityButton.gameObject.SetActive(PlayerPrefs.GetInt("FirstPasMission") == 0);
        nextCityButton.gameObject.SetActive(PlayerPrefs.GetInt("FirstPasMission") == 0);
        if (PlayerPrefs.GetInt("FirstPasMission") != 0)
        {
            TutorialManager.ShowTutorialPopup("SelectJobFromList");
        }
        else
        {
            TutorialManager.ShowTutorialPopup("NextMission");
        }
    }

    /// <summary>
    /// True when the player has wagons for every listed passenger mission; an empty list yields
    /// true.
    /// </summary>
    private bool AllMissionsAvailable()
    {
        for (int i = 0; i < allPassMissions.Count; i++)
        {
            if (!allPassMissions[i].DoesPlayerHaveWagons())
            {
                return false;
            }
        }
        return true;
    }

    private RectTransform InstantiateItem(RectTransform item, RectTransform container)
    {
        RectTransform instance = Instantiate(item);
        // SetParent keeps the world transform by default, so local scale and position are reset
        // afterwards to fit the item into the layout.
        instance.SetParent(container);
        instance.GetComponent<RectTransform>().localScale = Vector3.one;
        instance.GetComponent<RectTransform>().localPosition = Vector3.zero;
        return instance;
    }

    private void ClearContainer()
    {
        // Destroy takes effect at the end of the frame, so the old children still exist while the
        // new items are being added.
        foreach (Transform child in missionsListContainer.transform)
        {
            Destroy(child.gameObject);
        }
    }

    public void DisplayPasMissions(int pasMissionPointIndex)
    {
        // Jumping the scroll view to the top makes a new list start at its first item.
        missionsScrollRect.verticalNormalizedPosition=1f;
        pasMissionMode = true;
        passengerTabs.SetBool("IsFreight", false);
		freightMission = null;
        // Clears any highlighted points; true marks this as a passenger selection, as in
        // pasMissionClick.
        GameEvents.Instance.SelectMissionPoints(null, true);

        // While FirstPasMission is anything but 0 or 3, the station is forced to index 9 whatever
        // the argument; otherwise -1 means the station nearest the origin and any other value is
        // used as given.
        if (PlayerPrefs.GetInt("FirstPasMission") != 0 && PlayerPrefs.GetInt("FirstPasMission") != 3)
        {
            pasMissionPointIndex = 9;
        }
        else if (pasMissionPointIndex == -1)
        {
            pasMissionPointIndex = TrainStationPassengersManager.Instance.GetNearestPasMissionPointIndex(Vector3.zero);
        }
        currentPasMissionPointIndex = pasMissionPointIndex;

        // The index is not range-checked here; NextPointClick and PrevPointClick wrap it within
        // pasMissionPointList before calling.
        PasMissionPointObject pasMissionPointSO = GameController.Instance.pasMissionPointList[pasMissionPointIndex];

        MissionPointNameUI.text = pasMissionPointSO.stationName;

        GameEvents.Instance.CitySelected(pasMissionPointSO);

        ClearContainer();
        Debug.Log(" DisplayPasMissions FirstPasMission = " + PlayerPrefs.GetInt("FirstPasMission"));

        // With cheats on, the flag is reset before the check below, so this list is filled and
        // later calls no longer force the station.
        if (GameController.Instance.cheatsEnabled)
        {
            PlayerPrefs.SetInt("FirstPasMission", 0);
        }
        // With the flag at 2 the station name is shown but the list stays empty.
        if (PlayerPrefs.GetInt("FirstPasMission") == 2) return;

        TrainStationPassengersManager.Instance.CreatePasMissions();

        allPassMissions.Clear();
        // Only missions whose first point is this station are listed.
        foreach (PasMission mission in GameController.Instance.currentProfile.pasMissions.Where(m => m.GetFirstMissionPointSO() == pasMissionPointSO))
        {
            // A mission whose route matches the one already running is left out, so the same route
            // is not offered again.
            if (GameController.Instance.currentProfile.currentPasMission!=null && GameController.Instance.currentProfile.currentPasMission.route == mission.route) { Debug.Log("Skip selected pas mission"); continue; }
            RectTransform missionRT = InstantiateItem(missionPasItemPrefab, missionsListContainer);

            MissionPasItem missionElement = missionRT.GetComponent<MissionPasItem>();
            missionElement.pasMission = mission;
            missionElement.toggle.group = toggleGroup;
            missionElement.panel = this;
            missionElement.Build();
            allPassMissions.Add(mission);
        }
    }

    public void pasMissionClick(PasMission mission)
    {
        // A null argument clears the selection and the highlighted points; the freight choice is
        // cleared in both cases.
        pasMission = mission;
        freightMission = null;

        if (pasMission == null)
        {
			EnableSelectMissionButton(false);
			GameEvents.Instance.SelectMissionPoints(null, true);
            return;
        }
        
        EnableSelectMissionButton(true);
        // Highlights every station of the chosen passenger route.
        GameEvents.Instance.SelectMissionPoints(mission.GetPasStationObjects(), true);
    }

	public void FreigtMissionClick(MissionSlot mission)
    {
        // Setting one selection always clears the other, so SelectMissionClick sees at most one of
        // them.
        freightMission = mission;
        pasMission = null;

        if (freightMission == null)
        {
			EnableSelectMissionButton(false);
            GameEvents.Instance.SelectMissionPoints(null, false);
            return;
        }
        
        EnableSelectMissionButton(true);
        // A freight mission highlights just two points, its source and its destination.
        List<IMissionPointObject> points = new List<IMissionPointObject>();
        points.Add(mission.missionPoint);
        points.Add(mission.destination);
        GameEvents.Instance.SelectMissionPoints(points, false);
    }

    public void NextPointClick()
    {
        if (pasMissionMode)
        {
            // Stepping wraps around: with 12 stations, index 11 becomes 12 and is reset to 0.
            currentPasMissionPointIndex++;
            if (currentPasMissionPointIndex >= GameController.Instance.pasMissionPointList.Count)
            {
                currentPasMissionPointIndex = 0;
            }
            DisplayPasMissions(currentPasMissionPointIndex);
        }
        else
        {
            currentFreightMissionPointIndex++;
            if (currentFreightMissionPointIndex >= GameController.Instance.missionPointList.Count)
            {
                currentFreightMissionPointIndex = 0;
            }
            DisplayFreightMissions(currentFreightMissionPointIndex);
        }
    }

    public void PrevPointClick()
    {
        if (pasMissionMode)
        {
            // Going below 0 wraps to the last station, so from 0 with 12 stations the index
            // becomes 11.
            currentPasMissionPointIndex--;
            if (currentPasMissionPointIndex < 0)
            {
                currentPasMissionPointIndex = GameController.Instance.pasMissionPointList.Count - 1;
            }
            DisplayPasMissions(currentPasMissionPointIndex);
        }
        else
        {
            currentFreightMissionPointIndex--;
            if (currentFreightMissionPointIndex < 0)
            {
                currentFreightMissionPointIndex = GameController.Instance.missionPointList.Count - 1;
            }
            DisplayFreightMissions(currentFreightMissionPointIndex);
        }
    }

	public void SelectMissionClick() {
        // With nothing selected only a hint window is shown; otherwise the single stored choice
        // picks the passenger or freight checks.
        if (pasMission == null && freightMission == null){

			ModalWindow.Instance.Initialize();
			ModalWindow.Instance.SetDescription("Select a mission from the list.");
			ModalWindow.Instance.AddButton(noMissionButton, "OK", null, string.Empty);
			ModalWindow.Instance.Show();

            return;
        }

        if (pasMission != null && freightMission == null)
        {
            CheckPasMission();
            return;
        }

        if (freightMission != null && pasMission == null)
        {
            CheckFreightMission();
            return;
        }
    }

    private void CheckPasMission()
    {
        ModalWindow.Instance.Initialize();

        // Checks run in a fixed order and the first failing one shows its message and stops:
        // active freight missions, any wagon that is not a passenger wagon, a passenger mission
        // already running, then no passenger wagons at all.
        if (GameController.Instance.currentProfile.CurrentMissions != null && GameController.Instance.currentProfile.CurrentMissions.Count > 0)
        {
            ModalWindow.Instance.SetDescription("You can't start a Passenger mission while you have active Freight missions");
            ModalWindow.Instance.AddButton(modalButtonPrefab, "Ok", new UnityEvent(), "OkButton");
            ModalWindow.Instance.Show();
            return;
        }

        if (!GameController.Instance.currentProfile.playerSquad.OnlyPasWagons())
        {
            ModalWindow.Instance.SetDescription("You need a Passenger train to perform this mission");
            ModalWindow.Instance.AddButton(modalButtonPrefab, "Ok", new UnityEvent(), "OkButton");
            ModalWindow.Instance.Show();
            return;
        }

        if (GameController.Instance.currentProfile.currentPasMission != null)
        {
            ModalWindow.Instance.SetDescription("You can perform only one Passenger mission at a time.");
            ModalWindow.Instance.AddButton(modalButtonPrefab, "Ok", new UnityEvent(), "OkButton");
            ModalWindow.Instance.Show();
            return;                
        }

        if (GameController.Instance.currentProfile.playerSquad.GetPasWagonCount() <= 0)
        {
            ModalWindow.Instance.SetDescription("You need at least one Passenger car in your consist to pick a Passenger mission");
            ModalWindow.Instance.AddButton(modalButtonPrefab, "Ok", new UnityEvent(), "OkButton");
            ModalWindow.Instance.Show();
            return;    
        }
        
        ModalWindow.Instance.SetDescription("Do you want to pick the selected mission?");
        UnityEvent yesEvent = new UnityEvent();
        // The mission is taken only when the player presses Yes; No gets an empty event, so it
        // changes nothing here.
        yesEvent.AddListener(delegate { SelectPasMission(); });
        ModalWindow.Instance.AddButton(modalGrayButtonPrefab, "No", new UnityEvent(), "NoButton");
        ModalWindow.Instance.AddButton(modalButtonPrefab, "Yes", yesEvent, "YesButton");
        ModalWindow.Instance.Show();
    }

    private void SelectPasMission()
    {
        TrainStationPassengersManager.Instance.SelectPasMission(pasMission, true);
        GameEvents.Instance.GameStateChange(GameController.GameState.Game);
        
        // A flag of 1 moves to 2, after which DisplayPasMissions and DisplayFreightMissions both
        // show empty lists.
        if (PlayerPrefs.GetInt("FirstPasMission") == 1)
            PlayerPrefs.SetInt("FirstPasMission", 2);


	    // Logging comes before the GPS route and the drive call; because MissionSelectAnalitics
	    // swallows its own exceptions, a logging failure cannot stop them.
	    MissionSelectAnalitics(pasMission.GetProfit(),
		                       pasMission.GetTotalMissionDistance().ToString(),
		                       pasMission.GetFirstSationName(),
		                       pasMission.GetLastSationName(),
		                       "Passenger");

        GameEvents.Instance.GPSToPasMissionDestination(pasMission);
        ClickDrive();
    }

	private void MissionSelectAnalitics(int profit, string distance, string source, string destination, string missionType)
	{
		try{
			// Any exception from the analytics call is discarded and the event is simply not
			// recorded.
			MGAnalytics.LogEvent("MissionSelected",
			                     new KeyValuePair<string, object>("missionType", missionType),
			                     new KeyValuePair<string, object>("profit", profit),
			                     new KeyValuePair<string, object>("totalDistance", distance),
			                     new KeyValuePair<string, object>("source", source),
			                     new KeyValuePair<string, object>("destination", destination));
		}catch(Exception)
		{
		}
	}

    private void CheckFreightMission()
    {
        // Created on first use so SelectFreightMission can add to it.
        if (GameController.Instance.currentProfile.CurrentMissions == null)
        {
            GameController.Instance.currentProfile.CurrentMissions = new List<MissionSlot>();
        }

        ModalWindow.Instance.Initialize();

        if (GameController.Instance.currentProfile.currentPasMission != null)
        {
            ModalWindow.Instance.SetDescription("You can't start any Freight mission while you have a Passenger mission active");
            ModalWindow.Instance.AddButton(modalButtonPrefab, "Ok", new UnityEvent(), "OkButton");
            ModalWindow.Instance.Show();
            return;
        }    

        int pIdx = 0;
        // Both the source and the destination need a free track; the track indexes found here are
        // discarded and looked up again after confirmation.
        TrainSpawnPoint freeTrackSourcePoint = TracksManager.Instance.GetFreeTrack(freightMission.missionPoint,out pIdx );
        TrainSpawnPoint freeTrackDestinationPoint = TracksManager.Instance.GetFreeTrack(freightMission.destination, out pIdx);

        if (freeTrackSourcePoint == null || freeTrackDestinationPoint == null)
        {
            ModalWindow.Instance.SetDescription("No free siding available for further cargo");
            ModalWindow.Instance.AddButton(modalButtonPrefab, "Ok", new UnityEvent(), "okButton");
            ModalWindow.Instance.Show();
            return;    
        }
        
        ModalWindow.Instance.SetDescription("Do you want to pick the selected mission?");
        UnityEvent yesEvent = new UnityEvent();
        yesEvent.AddListener(delegate { SelectFreightMission(); });
        ModalWindow.Instance.AddButton(modalGrayButtonPrefab, "No", new UnityEvent(), "NoButton");
        ModalWindow.Instance.AddButton(modalButtonPrefab, "Yes", yesEvent, "YesButton");
        ModalWindow.Instance.Show();
    }

    private void SelectFreightMission()
    {
        // The slot moves from the station to the player's missions before the list is rebuilt
        // below, so it no longer appears as an offer.
        GameController.Instance.currentProfile.CurrentMissions.Add(freightMission);
        freightMission.missionPoint.slots.Remove(freightMission);
        freightMission.missionState = MissionSlot.MissionState.TrainEmpty;

	    int trackNo;

        // The free tracks are searched again here, and each track number found is stored on the
        // slot.
        TrainSpawnPoint trainSpawnPoint = TracksManager.Instance.GetFreeTrack(freightMission.missionPoint,out trackNo);
        trainSpawnPoint.GetComponent<TrainStartMissionPoint>().SetSlot(freightMission);
        freightMission.sourceTrackNo = trackNo;

        TrainSpawnPoint trainDestinationPoint = TracksManager.Instance.GetFreeTrack(freightMission.destination, out trackNo);
        trainDestinationPoint.GetComponent<TrainEndMissionPoint>().SetInactiveEndMissionSlot(freightMission);
	    freightMission.destinationTrackNo = trackNo;

        MissionSelectAnalitics(freightMission.GetProfit(),
		                       freightMission.GetFormattedDistanceToFreightStationInKM(),
                               freightMission.GetSourceStationName(),
                               freightMission.GetDestinationStationName(),
                               "Freight");

        GameEvents.Instance.DisplayFreightMission(freightMission);
        GameEvents.Instance.GPSToFreightMissionDestination(freightMission);

        // Rebuilding the same station's list clears both selections and leaves out the slot just
        // taken.
        DisplayFreightMissions(currentFreightMissionPointIndex);
    }

    private MissionPointObject GetNearestFreightMissionPoint()
    {

        return null;
    }

    private void SetScrollPosition(float val)
    {
        missionsScrollRect.verticalNormalizedPosition=val;
    }
    private void OnCompleteScroll()
    {
        missionsScrollRect.verticalNormalizedPosition = 1f;
    }

    public void DisplayFreightMissions(int freightMissionPointIndexArg)
    {
        missionsScrollRect.verticalNormalizedPosition = 1f;
        pasMissionMode = false;
        passengerTabs.SetBool("IsFreight", true);
        pasMission = null;
        freightMission = null;


        GameEvents.Instance.SelectMissionPoints(null, false);

        // A FirstPasMission value other than 0 or 3 forces the fixed start station and -1 picks
        // the one nearest the origin; any other argument is ignored and the stored index is used,
        // which NextPointClick and PrevPointClick set before calling.
        if (PlayerPrefs.GetInt("FirstPasMission") != 0 && PlayerPrefs.GetInt("FirstPasMission") != 3)
        {
            currentFreightMissionPointIndex = startFreightMissionPointIndex;
        } else if (freightMissionPointIndexArg == -1) {
            currentFreightMissionPointIndex = TracksManager.Instance.GetNearestFreightMissionPointIndex(Vector3.zero);
        }

        sortedSlots.Clear();

        MissionPointObject missionPointSO = GameController.Instance.missionPointList[currentFreightMissionPointIndex];        
        MissionPointNameUI.text = missionPointSO.pointName;

        GameEvents.Instance.CitySelected(missionPointSO);
        ClearContainer();
        
        Debug.Log(" DisplayFreightMissions FirstPasMission = " + PlayerPrefs.GetInt("FirstPasMission"));

        // Unlike the passenger list, any nonzero flag leaves the freight list empty.
        if (PlayerPrefs.GetInt("FirstPasMission") != 0) return;
        
        missionPointSO.CheckJobs();
        foreach (MissionSlot slot in missionPointSO.slots)
        {
            sortedSlots.Add(slot);
        }
        
        // OrderBy on a bool puts false first, so slots the player has wagons for come first, then
        // ties sort by product name: a haulable Wood slot precedes unhaulable Coal, then Steel.
        sortedSlots = sortedSlots.OrderBy(n => !n.DoesPlayerHaveWagonsForMission(true)).ThenBy(m => m.product.productName).ToList();

        foreach (MissionSlot slot in sortedSlots)
        {
            RectTransform missionRT = InstantiateItem(missionFreightItemPrefab, missionsListContainer);
            MissionFreightItem missionElement = missionRT.GetComponent<MissionFreightItem>();
            missionElement.freightMission = slot;
            missionElement.toggle.group = toggleGroup;
            missionElement.panel = this;
            missionElement.Build();
        }
    }

    private void EnableSelectMissionButton(bool enable)
    {
    }
    
    public void GotoDealer()
    {
        PanelsManager.Instance.Open(PanelsManager.Instance.GetPanelById("LocoWagonDealer"));
    }

    public void ClickDrive()
    {
        if (uIsquadGarage == null)
        {
            Debug.LogError("uIsquadGarage in UIMissions = null");
            return;
        }
        uIsquadGarage.Ride();
    }
}
