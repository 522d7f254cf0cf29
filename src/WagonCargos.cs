/*
 * Shows a wagon's cargo. LoadCargo looks up a prefab name in the wagon's WagonObject data, loads
 * that prefab from Resources under cargoParentGO, and toggles two sets of empty-wagon meshes by
 * the prefab's capOff flag. UnloadCargo sets those meshes back and destroys the cargo children.
 */
using UnityEngine;

public class WagonCargos: MonoBehaviour
{
    public GameObject[] emptyWagonMeshesOff;
    public GameObject[] emptyWagonMeshesOn;
    public GameObject cargoParentGO;
    WagonObject wagonSO;
    
	void Start ()
    {
        // FindCargoPrefabName refills this if LoadCargo runs before Start.
        wagonSO = GetComponent<TrainWagonPseudoPhysic>().data;

        

    }

    public void LoadCargo(ProductObject cargoSO, int percent = 100)
    {
        
        // Removes any cargo already shown before adding the new one. Destroy takes effect at the
        // end of the frame.
        if (cargoParentGO.transform.childCount > 0)
        {
            Debug.LogError("Mamy juz GO towaru na pace, skasujemy, ale to jest fe");
            DestroyCargoGO();
        }
        
        string prefabName = FindCargoPrefabName(cargoSO);

        // A product this wagon does not list shows nothing and leaves the meshes unchanged.
        if (prefabName == string.Empty)
        {
            return;
        }
        

        // The path is relative to a Resources folder.
        GameObject cargo = (GameObject)Instantiate(Resources.Load("Prefabs/Trains/Cargo/"+prefabName), cargoParentGO.transform);
        cargo.transform.localPosition = Vector3.zero;
        cargo.transform.localEulerAngles = Vector3.zero;

        SingleCargo singleCargo = cargo.GetComponent<SingleCargo>();

        foreach (GameObject emptyWagonMesh in emptyWagonMeshesOff)
        {
            emptyWagonMesh.SetActive(singleCargo.capOff);
        }

        foreach (GameObject emptyWagonMesh in emptyWagonMeshesOn)
        {
            emptyWagonMesh.SetActive(!singleCargo.capOff);
        }
        // Only products with isVisibleAmount get a height from percent; the others stay at the
        // zero position set above.
        if (cargoSO.isVisibleAmount)
        {
            cargo.transform.localPosition = new Vector3(0, MathUtils.Ramp(10, 100, singleCargo.lowAmountCargoPosition, 0, percent), 0); 

        }
       
      

    }

    string FindCargoPrefabName(ProductObject cargoSO)
    {
        if (wagonSO == null)
        {
            wagonSO = GetComponent<TrainWagonPseudoPhysic>().data;
        }
        // products and productPrefabsName are parallel lists. Example: a product at index 2 uses
        // productPrefabsName[2].
        int i = wagonSO.products.IndexOf(cargoSO);

        if (i == -1)
        {
            return string.Empty;
        }
        else if (i >= wagonSO.productPrefabsName.Count)
        {
            Debug.LogError("Lista nazw prefabow produktow w SO wagonu za mala");
            return string.Empty;
        }
        return wagonSO.productPrefabsName[i];
    }

    public void UnloadCargo()
    {   
        foreach (GameObject emptyWagonMesh in emptyWagonMeshesOff)
        {
            emptyWagonMesh.SetActive(false);
        }

        foreach (GameObject emptyWagonMesh in emptyWagonMeshesOn)
        {
            emptyWagonMesh.SetActive(true);
        }

        DestroyCargoGO();
    }

    void DestroyCargoGO()
    {
        // Destroys every child of cargoParentGO, not only the ones LoadCargo created.
        for (int i = cargoParentGO.transform.childCount-1; i >= 0 ; i--)
        {
            Destroy(cargoParentGO.transform.GetChild(i).gameObject);
        }
    }
}
