/*
 * Wagon rail vehicle that holds a WagonObject data asset; LoadDataFromSO replaces it only with
 * non-null data.
 */
using UnityEngine;

public class TrainWagonPseudoPhysic : RailVehicle
{
	//wagon data scriptable object reference
	public WagonObject data;

    public void LoadDataFromSO(WagonObject inData)
    {
        if (inData != null)
        {
            data = inData;
        }
    }

}
