/*
 * Lists the restore points for the save slot whose id is stored in PlayerPrefs, in batches.
 * ShowPanel clears the list, fetches and reverses the file names for the slot, and loads the first
 * batch. Update then adds the next batch whenever the scroll view is moved below a set normalized
 * position, until every file is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIRestoreProfile : Jalnovio.Panel
{
    private string currentSlotId = string.Empty;
    public RectTransform restorePointPrefab;
    public RectTransform restorePointsContainer;

    /// <summary>
    /// Stays null until a slot id is found, and Update checks for that before loading more.
    /// </summary>
    private List<string> files;

    public int loadPackSize = 15;
    public UnityEngine.UI.ScrollRect scrollRect;
    [Tooltip("Normalized position to load next pack")][Range(0.0f, 1.0f)]
    public float minScrollRectPos;
    /// <summary>
    /// Count of items created so far, which is also the index of the next file to show.
    /// </summary>
    private int loaded = 0;

    public override void Open(Dictionary<string, object> panelParams = null)
    {
        base.Open(panelParams);

        ShowPanel();
    }

    public override void Resume()
    {
        ShowPanel();
    }

    public override void Close()
    {
        HidePanel();
    }

    public override void Pause()
    {
        HidePanel();
    }

    private void ShowPanel()
    {
        

        //Clear the so-called containers
        int items_count = restorePointsContainer.childCount - 1;
        for(int i = items_count; i >= 0; i--){
            Destroy( restorePointsContainer.GetChild(i).gameObject );
        }
        

        if (PlayerPrefs.HasKey("SlotId"))
        {
            currentSlotId = PlayerPrefs.GetString("SlotId");
            files = Profiles.GetInstance().GetPreviousList(currentSlotId);
            // The list from the profiles store is reversed in place before display.
            files.Reverse();
            ShowPanelCor();
        }

        gameObject.SetActive(true);
    }

    private void HidePanel()
    {

        gameObject.SetActive(false);
    }


    private void ShowPanelCor()
    {
        //Clear the so-called containers
        int items_count = restorePointsContainer.childCount - 1;
        for(int i = items_count; i >= 0; i--){
            Destroy( restorePointsContainer.GetChild(i).gameObject );
        }

        loaded = 0;
        LoadSaves(loaded, loadPackSize);
    }

    private void LoadSaves(int start, int count) {
        // The end is clamped to the file count; for example, with 40 files and a batch size of 15,
        // the batches cover 0–15, 15–30 and 30–40.
        int endAt = start + count;
        // Just to be sure were not going to access an array position that does not exist
        endAt = Mathf.Min(endAt, files.Count);
        for (int i = start; i < endAt; i++) {
            RectTransform instance_item = Instantiate(restorePointPrefab);
            instance_item.SetParent(restorePointsContainer);
            instance_item.GetComponent<RectTransform>().localScale = Vector3.one;
            instance_item.GetComponent<RectTransform>().localPosition = Vector3.zero;

            RestorePointItem item = instance_item.GetComponent<RestorePointItem>();
            item.profileId = currentSlotId;
            item.fileName = files[i];
            item.Build();
            loaded++;
        }
    }

    void Update () {
        if (files != null && loaded < files.Count) {
            // This runs each frame, so one batch can be added per frame while the view stays below
            // the threshold.
            if (scrollRect.verticalNormalizedPosition < minScrollRectPos) {
                LoadSaves(loaded, loadPackSize);
            }
        }
    }

    private int CompareSaves(Profile pro1, Profile pro2)
    {
        if (pro1.lastSaveID > pro2.lastSaveID)
        {
            return -1;
        }
        else
        {
            return 1;
        }
    }  
}
