using UnityEngine;

// A store product: a gem pack, or a per-unit coin price in the workshop.
public class Inapp : ScriptableObject {
    public string packName;
    public int coinPrice;
    public string formatedPrice;
}
