/*
 * Profile screen showing the player's level, experience fill, perk points and one item for each
 * perk object in the perks manager. Open and Resume rebuild the content from the current profile,
 * while Pause and Close clear the perk items and deactivate the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIProfile : SimplePanel
{
    public Text levelValueUI;
    public Slider expSlider;
    public Text perkPointsValueUI;

    public RectTransform perkItemPrefab;
    public RectTransform perksContainer;

    /// <summary>
    /// Set in ShowPanel; DisplayPerkPointsValue reads it, so it must not be called before the panel
    /// has been shown.
    /// </summary>
    private Profile profile;

    

    public override void Open(Dictionary<string, object> panelParams = null)
    {
        base.Open(panelParams);

        ShowPanel();
    }

    /// <summary>
    /// Unlike Open, Resume fills the content first and calls base.Open afterwards.
    /// </summary>
    public override void Resume()
    {
        ShowPanel();
        base.Open();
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

    private void HidePanel()
    {
        // The perk items are destroyed on hide, so each showing builds a fresh set.
        UIUtils.ClearContainer(perksContainer);
        gameObject.SetActive(false);
    }

    private void ShowPanel()
    {

        profile = Jalnovio.Singleton<GameController>.Instance.currentProfile;

        levelValueUI.text = profile.GetPlayerLevel().ToString();
        expSlider.normalizedValue = profile.GetLevelFill();

        DisplayPerkPointsValue();
        DisplayPerks();

        // The tutorial popup check runs every time the panel is shown, after the content is built.
        TutorialManager.ShowTutorialPopup("ProfilePerks");

    }

    public void DisplayPerkPointsValue()
    {
        perkPointsValueUI.text = profile.profileData.perkPoints.ToString();
    }

    /// <summary>
    /// Items are built in the order of the perks manager's list, and each is handed this panel.
    /// </summary>
    private void DisplayPerks()
    {
        //Clear the perks container
        UIUtils.ClearContainer(perksContainer);

        foreach(PerkObject perk in Jalnovio.Singleton<PerksManager>.Instance.perksSO){
            RectTransform instance_item = UIUtils.InstantiateItem(perkItemPrefab, perksContainer);
            PerkItem item = instance_item.GetComponent<PerkItem>();
            item.perkSO = perk;
            item.panel = this;
            item.Build();

        }

    }  
}
