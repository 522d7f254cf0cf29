/*
 * Pause screen showing the player's current mission, or an empty state when there is none.
 * OpenPanel activates the object and may show a tutorial popup. It then rebuilds the content
 * through Fill and raises the Pause game state. Close and Pause both run ClosePanel, which raises
 * NotSet and deactivates the object. Fill switches on one of three containers, and a passenger
 * mission takes priority over freight missions. Choosing a dropdown item, or confirming a cancel
 * in the modal window, ends by calling Fill again, so the screen is always rebuilt from the
 * current profile and game controller state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPause : Jalnovio.Panel
{
    /// <summary>
    /// Fill sets these three containers together so that exactly one of them is active after each
    /// rebuild.
    /// </summary>
    public RectTransform freightMissionsContainer;  
    public RectTransform pasMissionContainer;
    public RectTransform noMissionsContainer;

    /// <summary>
    /// Parent of the passenger schedule rows; DisplayPasMissionSchedule empties and refills it.
    /// </summary>
    public RectTransform contentPasMissionSchedule;
    public RectTransform dropdownContent;
    public UIDropDownList dropdownList;
    /// <summary>
    /// Its preferred height and the schedule scroll area's height are both derived from the number
    /// of schedule rows.
    /// </summary>
    public LayoutElement missionSchedule;
    public RectTransform scrollRectSchedule;

    [Header("Passenger mission fields")]
    public Text pasDistanceProgressPercent;
    public Slider pasDistanceProgressSlider;

    [Header("Item Prefabs")]
    public RectTransform PasMissionScheduleHeaderBoxPrefab;
    public RectTransform PasMissionScheduleBoxPrefab;
    public RectTransform pauseMissionItemPrefab;
    public RectTransform modalButtonPrefab;
    public RectTransform modalButtonWithPricePrefab;
    public RectTransform modalCancelButtonPrefab;

    [Header("Freight mission fields")]
    public Text destinationUI;
    public Text cargoUI;
    public Text distanceUI;
    public Text freightDistanceProgressPercent;
    public Slider freightDistanceProgressSlider;
    public Text timeLeftUI;
    public Text freightDropdownLabelUI;

    

    /// <summary>
    /// The base panel logic runs before OpenPanel, so the panel is registered as open before its
    /// content is filled.
    /// </summary>
    public override void Open(Dictionary<string, object> panelParams = null)
    {
        base.Open(panelParams);

        OpenPanel();       
    }

    public override void Close()
    {
        ClosePanel();
    }

    /// <summary>
    /// Pause shares ClosePanel with Close, so the game state is reset to NotSet whenever another
    /// panel pauses this one, and Resume rebuilds everything through OpenPanel.
    /// </summary>
    public override void Pause()
    {
        ClosePanel();
    }

    public override void Resume()
    {
        OpenPanel();
    }

    /// <summary>
    /// Leaving the pause screen goes through Close, and it is ClosePanel's NotSet state change that
    /// lets play continue.
    /// </summary>
    public void ResumeGame()
    {
        Close();
    }

    public void GoToMenu()
    {
        Jalnovio.PanelsManager.Instance.OpenScene("Menu");
    }

    private void OpenPanel()
    {
        gameObject.SetActive(true);

        // Only the freight mission list is counted here, so the popup can appear even while a
        // passenger mission is active.
        if(Jalnovio.Singleton<GameController>.Instance.currentProfile.CurrentMissions.Count == 0 ){
            TutorialManager.ShowTutorialPopup("TapJobs");
        }
        
        Fill();
        // The Pause state is raised only after the content has been filled.
        Jalnovio.Singleton<GameEvents>.Instance.GameStateChange(GameController.GameState.Pause);
    }

    private void ClosePanel()
    {
        Jalnovio.Singleton<GameEvents>.Instance.GameStateChange(GameController.GameState.NotSet);
        gameObject.SetActive(false);
    }

    private void Fill()
    {
        Profile profile = Jalnovio.Singleton<GameController>.Instance.currentProfile;
        // The freight dropdown is emptied on every rebuild, including the passenger and empty
        // branches, so stale freight items never stay listed.
        ClearContainer(dropdownContent);    

        // The passenger mission is checked first; when one exists, any freight missions are not
        // shown.
        if (profile.currentPasMission != null)
        {
            pasMissionContainer.gameObject.SetActive(true);
            freightMissionsContainer.gameObject.SetActive(false);
            noMissionsContainer.gameObject.SetActive(false);

            PasMission mission = profile.currentPasMission;

            float progress = mission.GetDistanceProgress();
            // Sometimes the progress is negative
            // This is the cheap fix
            if (progress < 0)
            {
                progress = 0;
            }
            // The slider takes the clamped fraction and the label takes it as a whole percent,
            // truncated by the int cast; for example 0.437 gives "43".
            pasDistanceProgressSlider.normalizedValue = progress;
            pasDistanceProgressPercent.text = ((int)(progress * 100)).ToString();

            DisplayPasMissionSchedule(mission);

            // The passenger branch passes the mission's station objects with true, the freight
            // branch passes a two-point list with false, and the empty branch passes null with
            // true.
            Jalnovio.Singleton<GameEvents>.Instance.SelectMissionPoints(mission.GetPasStationObjects(), true);


        }else if(profile.CurrentMissions.Count > 0)
        {
            pasMissionContainer.gameObject.SetActive(false);
            freightMissionsContainer.gameObject.SetActive(true);
            noMissionsContainer.gameObject.SetActive(false);

            // One dropdown item per freight mission, each given this panel and its mission before
            // Build runs.
            foreach (MissionSlot mission in profile.CurrentMissions)
            {

                // Create every items in dropdown and set panel to main mission
                RectTransform instance_item = InstantiateItem(pauseMissionItemPrefab, dropdownContent);
                PauseMissionItem item = instance_item.GetComponent<PauseMissionItem>();
                item.freightMission = mission;
                item.panel = this;
                item.Build();

            }

            // The detail fields come from the game controller's selected freight mission, not from
            // the loop above.
            MissionSlot missionSlot = Jalnovio.Singleton<GameController>.Instance.GetSelectedFreightMission();

            if (missionSlot == null)
            {
                Debug.LogError("selectedFreightMission = null");
            }

            // The highlighted points are the mission's own point followed by its destination.
            List<IMissionPointObject> stations = new List<IMissionPointObject>();
            stations.Add(missionSlot.missionPoint);
            stations.Add(missionSlot.destination);
            Jalnovio.Singleton<GameEvents>.Instance.SelectMissionPoints(stations, false);

            destinationUI.text = missionSlot.GetDestinationStationName();
            cargoUI.text = missionSlot.product.productName;
            freightDropdownLabelUI.text = missionSlot.GetFormattedMissionInfo();
            

            float progress = missionSlot.GetDistanceProgress();
            // Sometimes the progress is negative
            // This is the cheap fix
            if (progress < 0)
            {
                progress = 0;
            }

            freightDistanceProgressPercent.text = ((int)(progress * 100)).ToString();
            freightDistanceProgressSlider.normalizedValue = progress;

            // Any units setting other than "miles" falls back to kilometres; for example 12.6 km
            // is shown as "13 km".
            if(GameSettings.GetInstance().GetUnits() == "miles"){
                distanceUI.text = Mathf.RoundToInt(UnitsUtils.Km_to_Miles(missionSlot.distance)).ToString() + " Miles";
            }else{
                distanceUI.text = Mathf.RoundToInt(missionSlot.distance) + " km";
            }
            
            // A TrainEmpty mission shows a dash instead of a remaining time.
            if (missionSlot.missionState == MissionSlot.MissionState.TrainEmpty)
            {
                timeLeftUI.text = " - ";
            }
            else
            {
                timeLeftUI.text = TimeUtils.FormatTime1(missionSlot.missionTimeLeft);
            }
        }
        else
        {
            
            pasMissionContainer.gameObject.SetActive(false);
            freightMissionsContainer.gameObject.SetActive(false);
            noMissionsContainer.gameObject.SetActive(true);

            // With no mission at all, null is passed in place of a list of points.
            Jalnovio.Singleton<GameEvents>.Instance.SelectMissionPoints(null, true);
        }
    }

    /// <summary>
    /// The freight view is hidden, the chosen mission is announced, and Fill then rebuilds the
    /// screen from the game controller's selected mission as it stands after the event.
    /// </summary>
    public void ClickItem(PauseMissionItem item)
    {
        
        freightMissionsContainer.gameObject.SetActive(false);
        Jalnovio.Singleton<GameEvents>.Instance.DisplayFreightMission(item.freightMission);
        Fill();                      
    }

    /// <summary>
    /// Builds a yes/no confirmation in the shared modal window; the "No" button gets no event, and
    /// the "Yes" button's listener does the actual cancel.
    /// </summary>
    public void ClickCancel()
    {
        Profile profile = Jalnovio.Singleton<GameController>.Instance.currentProfile;
        // CurrentPasMission is only set when accepting a pasmission so this is the cancel button for pasmissions

        if (profile.currentPasMission != null)
        {
            Jalnovio.ModalWindow modal = Jalnovio.ModalWindow.Instance;
            modal.Initialize();
            modal.SetDescription("Do you really want to cancel this mission?");
            // "No" is added first, so it always comes before "Yes" in the modal.
            modal.AddButton(modalCancelButtonPrefab, "No", null,string.Empty);

            UnityEngine.Events.UnityEvent evt = new UnityEngine.Events.UnityEvent();
            evt.AddListener(delegate
            {
                CancelPasMission();
            });

            // On the first station a plain "Yes" is shown; otherwise the price variant is used
            // and, looked up by the "YesButton" id, is given the mission's penalty.
            if (profile.currentPasMission.IsFirstStation())
            {
                modal.AddButton(modalButtonPrefab, "Yes", evt, "YesButton");
            }
            else
            {
                modal.AddButton(modalButtonWithPricePrefab, "Yes", evt, "YesButton");
                Jalnovio.ModalWindowButtonWithPrice button = (Jalnovio.ModalWindowButtonWithPrice)modal.GetButtonById("YesButton");
                button.price.text = profile.currentPasMission.GetPenalty().ToString();
            }
            modal.Show();
            // Returning here keeps the freight confirmation from being built on top of the
            // passenger one.
            return;
        }

        // The freight cancel applies only to the currently selected freight mission; without one,
        // no dialog is shown.
        MissionSlot slot = Jalnovio.Singleton<GameController>.Instance.GetSelectedFreightMission();
        if(slot == null)
        {
            Debug.LogError(slot);
            return;
        }

        Jalnovio.ModalWindow modalwindow = Jalnovio.ModalWindow.Instance;
        modalwindow.Initialize();
        modalwindow.SetDescription("Do you really want to cancel this mission?");

        UnityEngine.Events.UnityEvent evt2 = new UnityEngine.Events.UnityEvent();
        evt2.AddListener(delegate
        {
            CancelFreightMission();
        });

        modalwindow.AddButton(modalCancelButtonPrefab, "No", null, string.Empty);
        modalwindow.AddButton(modalButtonWithPricePrefab, "Yes", evt2, "YesButton");
        Jalnovio.ModalWindowButtonWithPrice yesButton = (Jalnovio.ModalWindowButtonWithPrice)modalwindow.GetButtonById("YesButton");
        yesButton.price.text = slot.GetPenalty().ToString();
        modalwindow.Show();
    }

    /// <summary>
    /// The profile is read again when the button is clicked, and Fill then switches the screen to
    /// whichever branch the profile's new state calls for.
    /// </summary>
    private void CancelPasMission()
    {
        Jalnovio.Singleton<GameController>.Instance.currentProfile.currentPasMission.CancelMission();
        Fill();
    }

    private void CancelFreightMission()
    {
        Jalnovio.Singleton<GameController>.Instance.GetSelectedFreightMission().CancelMission();
        Fill();
    }

    /// <summary>
    /// The container is cleared before the null check, so a null mission leaves the schedule empty.
    /// A header row is added, then one box per mission element after SetRelativeDistances. The
    /// height counts at most five rows: 3 elements give 3*39+39 = 156 for the scroll area and
    /// 156+38+36 = 230 preferred; 8 elements are capped to 5, giving 234 and 308.
    /// </summary>
    public void DisplayPasMissionSchedule(PasMission mission)
    {
        // Clear container
        ClearContainer(contentPasMissionSchedule); 
        int elements = 0;
        if (mission == null)
        {
            return;
        }

        mission.SetRelativeDistances();

        InstantiateItem(PasMissionScheduleHeaderBoxPrefab, contentPasMissionSchedule);

        foreach (PasMissionElement element in mission.missionElements)
        {
            RectTransform instance_item = InstantiateItem(PasMissionScheduleBoxPrefab, contentPasMissionSchedule);
            PasMissionScheduleBox item = instance_item.GetComponent<PasMissionScheduleBox>();
            item.missionElement = element;
            item.Build();
            elements++;
        }

        if (elements > 5)
        {
            elements = 5;
        }

        scrollRectSchedule.SetHeight(elements * 39  + 39);
        missionSchedule.preferredHeight = elements * 39 + 39 + 38 + 36;

    }

    /// <summary>
    /// Destroy only takes effect at the end of the frame, so enumerating the children while
    /// destroying them is fine, but the old children still exist until then.
    /// </summary>
    private void ClearContainer(RectTransform container)
    {
        foreach(Transform child in container.transform){
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// SetParent keeps world position by default, so the local scale and position are reset
    /// afterwards to fit the new item into the container's layout.
    /// </summary>
    private RectTransform InstantiateItem(RectTransform item, RectTransform container){
        RectTransform new_item = Instantiate(item);
        new_item.SetParent(container);
        new_item.GetComponent<RectTransform>().localScale = Vector3.one;
        new_item.GetComponent<RectTransform>().localPosition = Vector3.zero;

        return new_item;
    }   
}
