using Jalnovio;
using UnityEngine;
using UnityEngine.UI;

public class PerkItem : MonoBehaviour
{
    public PerkObject perkSO;
    public UIProfile panel;
    public Text perkNameLabel;
    public Text levelLabel;
    public Button addButton;

    bool wired;

    public void Build()
    {
        if (!wired)
        {
            wired = true;
            addButton.onClick.AddListener(AddPointClick);
        }
        perkNameLabel.text = perkSO.perkName;
        // AddPerkPoint writes under dictionaryKeyName, so the level is read under it too.
        levelLabel.text = Singleton<PerksManager>.Instance.GetPerkLevel(perkSO.dictionaryKeyName).ToString();
    }

    public void AddPointClick()
    {
        Singleton<PerksManager>.Instance.AddPerkPoint(perkSO);
        panel.DisplayPerkPointsValue();
        Build();
    }
}
