using UnityEngine;
using UnityEngine.UI;

public class UIWorkshopPopup : MonoBehaviour
{
    public Text header;
    public RailVehicleObject railVehicleSO;

    public void Display(RailVehicleObject so)
    {
        railVehicleSO = so;
        header.text = so.modelName;
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
