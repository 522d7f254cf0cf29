/*
 * Workshop popup that titles itself with a vehicle model's name and hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWorkshopPopup : MonoBehaviour {
    public Text header;

    public void Display(RailVehicleObject so) {
        header.text = so.modelName;
    }

    public void Close() {
        gameObject.SetActive(false);
    }
}
