/*
 * Fills a passenger-mission summary from a PasMission passed under the key "misja", showing total
 * lateness, distance and the number of mission elements.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalnovio;
using UnityEngine.UI;

public class UIPasMissionCompleted : SimplePanel
{
    public Text LateValueUI;
    public Text DistanceValueUI;
    public Text StationsCountValueUI;

    public override void Open(Dictionary<string, object> panelParams = null){
        base.Open(panelParams);
        ShowPanel(panelParams);
    }

    public override void Resume(){
        base.Open();
        ShowPanel();
    }

    /// <summary>
    /// Pause and Close only deactivate the object and do not call the base Close.
    /// </summary>
    public override void Pause(){
        HidePanel();
    }

    public override void Close()
    {
        HidePanel();
    }

    private void ShowPanel(Dictionary<string, object> panelParams = null){
        object missionObj;
        // Without that entry the texts keep their previous values, which is what happens on
        // Resume, since it passes no parameters.
        if(panelParams != null && panelParams.TryGetValue("misja", out missionObj) && missionObj != null){
             PasMission mission =  (PasMission)missionObj;
            LateValueUI.text = TimeUtils.FormatTime1(mission.GetTotalMissionLate());
            // Distance is divided by 1000 and truncated, so 12345 shows as "12 km".
            DistanceValueUI.text = ((int)(mission.GetTotalMissionDistance()/1000f)).ToString()+ " km";
            StationsCountValueUI.text = mission.missionElements.Count.ToString();
        }
    }

    private void HidePanel(){
        gameObject.SetActive(false);
    }
}
