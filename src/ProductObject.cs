/*
 * Asset describing a cargo product: name, amount display flag, perk.
 */
using UnityEngine;

public class ProductObject : ScriptableObject {
    public string productName;
    public bool isVisibleAmount;
    public PerkObject perk;
}
