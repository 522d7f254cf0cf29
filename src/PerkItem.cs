/*
 * Shows one perk's name and level. The add button spends a point through PerksManager, then
 * refreshes the panel's point count and this row.
 */
using Jalnovio;
using UnityEngine;
using UnityEngine.UI;

public class PerkItem : MonoBehaviour {
    public PerkObject perkSO;
    public UIProfile panel;
    public Text perkNameLabel;
    public Text levelLabel;
    public Button addButton;

    void Awake() {
        // Wired once in Awake, so repeated Build calls add no extra listeners.
        addButton.onClick.AddListener(AddPointClick);
    }

    public void Build() {
        perkNameLabel.text = perkSO.perkName;
        levelLabel.text = Singleton<PerksManager>.Instance.GetPerkLevel(perkSO.dictionaryKeyName).ToString();
    }

    void AddPointClick() {
        Singleton<PerksManager>.Instance.AddPerkPoint(perkSO);
        panel.DisplayPerkPointsValue();
        Build();
    }
}
