/*
 * Passenger jobs panel. On opening it has the passenger manager create missions, lists every
 * passenger mission in the profile and shows the schedule of the one currently running.
 * DisplaySchedule is public and stores the mission it shows, and that stored mission is the one
 * SelectMission hands to the passenger manager after the player confirms through a modal window.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using Jalnovio;
using UnityEngine.UI;

public class UIPasJobs : SimplePanel
{
    public Button rideButton;
    public RectTransform modalButtonPrefab;
    public RectTransform missionsListContainer;
    public ToggleGroup toggleGroup;
    public RectTransform jobScheludeContainer;
    public ToggleGroup scheludeToggleGroup;
    public RectTransform pasMissionItemPrefab;
    public RectTransform pasMissionScheduleHeaderItemPrefab;
    public RectTransform pasMissionScheduleItemPrefab;
    PasMission mission;

    public override void Open(Dictionary<string, object> panelParams = null)
    {

        // The list is built before the base class opens; DisplayMissions activates the game object
        // itself.
        ShowPanel();
        base.Open(panelParams);
    }

    public override void Resume()
    {

    }

    public override void Pause()
    {

        HidePanel();
        base.Close();
    }

    public override void Close()
    {

        HidePanel();
        base.Close();
    }

    private void ShowPanel()
    {
        DisplayMissions();
    }

    private void HidePanel()
    {
        gameObject.SetActive(false);
    }

    private void DisplayMissions()
    {
        TrainStationPassengersManager.Instance.CreatePasMissions();

        gameObject.SetActive(true);

        // Old rows are destroyed at the end of the frame, so they still exist while the new ones
        // are added.
        foreach (Transform child in missionsListContainer.transform)
        {
            Destroy(child.gameObject);
        }

        // Every passenger mission of the profile is listed, not only those starting at one
        // station.
        foreach (PasMission mission in GameController.Instance.currentProfile.pasMissions)
        {
            RectTransform missionRT = Instantiate(pasMissionItemPrefab);
            missionRT.SetParent(missionsListContainer);
            missionRT.GetComponent<RectTransform>().localScale = Vector3.one;
            missionRT.GetComponent<RectTransform>().localPosition = Vector3.zero;

            PasJobsSingleMission missionElement = missionRT.GetComponent<PasJobsSingleMission>();
            missionElement.mission = mission;
            missionElement.toggle.group = toggleGroup;
            missionElement.uiPasJobs = this;
            missionElement.Build(false);
        }
        // With no mission running, the schedule area is left empty and the stored mission becomes
        // null.
        DisplaySchedule(GameController.Instance.currentProfile.currentPasMission);
    }

    public void DisplaySchedule(PasMission mission)
    {
        this.mission = mission;

            foreach (Transform child in jobScheludeContainer.transform)
            {
                Destroy(child.gameObject);
            }

        if (mission == null)
        {
            return;
        }

         // One header row is added, then one row per mission element in list order.
         RectTransform rt = Instantiate(pasMissionScheduleHeaderItemPrefab);
            rt.SetParent(jobScheludeContainer);
            rt.GetComponent<RectTransform>().localScale = Vector3.one;
            rt.GetComponent<RectTransform>().localPosition = Vector3.zero;

        foreach (PasMissionElement element in mission.missionElements)
        {
            rt = Instantiate(pasMissionScheduleItemPrefab);
            rt.SetParent(jobScheludeContainer);
            rt.GetComponent<RectTransform>().localScale = Vector3.one;
            rt.GetComponent<RectTransform>().localPosition = Vector3.zero;
            PasMissionScheduleBox missionElement = rt.GetComponent<PasMissionScheduleBox>();
            missionElement.missionElement = element;
            missionElement.Build();
        }
    }

    public void SelectMissionClick()
    {
        ModalWindow.Instance.Initialize();

        // Checks run in order, and the first failing one shows its window and stops: active
        // freight missions, then a squad that IsPasSquad rejects, then a passenger mission already
        // running.
        if (GameController.Instance.currentProfile.CurrentMissions != null && GameController.Instance.currentProfile.CurrentMissions.Count > 0)
        {
            ModalWindow.Instance.SetDescription("I'm stuck in a Russian qa sweatshop, send help!");
            ModalWindow.Instance.AddButton(modalButtonPrefab, "Ok", new UnityEvent(), "OkButton");
            ModalWindow.Instance.Show();
            return;
        }

        if (!GameController.Instance.currentProfile.playerSquad.IsPasSquad())
        {
            ModalWindow.Instance.SetDescription("You need 5 Passenger cars to be able to pick this mission");
            ModalWindow.Instance.AddButton(modalButtonPrefab, "Ok", new UnityEvent(), "OkButton");
            ModalWindow.Instance.Show();
            return;
        }

        if (GameController.Instance.currentProfile.currentPasMission != null)
        {
            ModalWindow.Instance.SetDescription("Programmers couldn't be arsed to implement this one, but tap cancel anyway.");
            ModalWindow.Instance.AddButton(modalButtonPrefab, "Ok", new UnityEvent(), "OkButton");
            ModalWindow.Instance.Show();
            return;
        }
        
        ModalWindow.Instance.SetDescription("Do you want to pick the selected mission?");
        UnityEvent yesEvent = new UnityEvent();
        yesEvent.AddListener(delegate { SelectMission(); });
        // Both buttons use the same prefab; only Yes carries an action.
        ModalWindow.Instance.AddButton(modalButtonPrefab, "No", new UnityEvent(), "NoButton");
        ModalWindow.Instance.AddButton(modalButtonPrefab, "Yes", yesEvent, "YesButton");
        ModalWindow.Instance.Show();
    }

    private void SelectMission()
    {
        // Passes the mission stored by the last DisplaySchedule call, with false where UIMissions
        // passes true.
        TrainStationPassengersManager.Instance.SelectPasMission(mission, false);
    }
}
