/*
 * Keeps a persistent single manager that shows tutorial pages from dataList through a
 * UITutorialPopup found in the scene. ShowTutorialPopup does the main work: it skips finished
 * pages and pages whose required previous page has not been shown, optionally chaining to the next
 * page. It retries after 0.2 s when no popup exists yet or the previous page is still up.
 * Otherwise it shows the page and updates the displayed and finished flags of the page and its
 * predecessor. Load and GetTutorialPagesStatus turn page state into a list of bools indexed like
 * dataList, and back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;







public class TutorialManager : MonoBehaviour
{
	
	
	
    /// <summary>
    /// Set by the first Awake; every static method goes through it and falls back to defaults when
    /// it is null.
    /// </summary>
    private static TutorialManager _instance = null;

    public List<TutorialData> dataList;
    private UITutorialPopup mTutorialPopup;

    /// <summary>
    /// While true, ShowTutorialPopup ignores the finished flag and the previous-page requirement.
    /// </summary>
    public bool settingUp = false;
	/// <summary>
	/// When false, ShowTutorialPopup does nothing and both IsFinished overloads report true.
	/// </summary>
	public bool display=false;
    
    /// <summary>
    /// Resets every page on Awake and makes Load return without applying the saved status.
    /// </summary>
    public bool clearProfilePrefs = false;

    /// <summary>
    /// Showing this page while it is not yet finished sends the tutorial-finish analytics event.
    /// </summary>
    public TutorialData lastTutorialPage;

	public bool resumeTutorialOnLoad = true;

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            // Survives scene loads; a manager in a later scene destroys itself.
            DontDestroyOnLoad(gameObject);
            if (clearProfilePrefs)
            {
                ResetTutorialStates();
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }


    private void OnDestroy()
    {

    }

	
    
   

    #region Popup Methods
    public static void ShowTutorialPopup(TutorialData data)
    {
        if (data != null)
        {
            if (_instance != null && _instance.display == true)
            {
				// Skips the page if it is finished, or if it requires a previous page that has not
				// been displayed yet. For such a page with displayNextTutorial set, the next page
				// is tried instead.
				if (_instance.settingUp == false && (data.Finished || (_instance.settingUp == false && data.requirePreviousToStart && data.previousTutorial != null && !data.previousTutorial.Displayed)))
				{
					if(data.displayNextTutorial && data.nextTutorial != null)
                        ShowTutorialPopup(data.nextTutorial);
					return;
				}
				
                if (_instance.mTutorialPopup == null)
                {
                    // The popup is looked up lazily. If none exists yet, the same page is retried
                    // every 0.2 s until one appears.
                    _instance.mTutorialPopup = FindObjectOfType<UITutorialPopup>();
                    if (_instance.mTutorialPopup == null)
                    {
                        _instance.WaitAndShowPanel(0.2f, data);
                        return;
                    }
                }
                

				if (data != null)
                {
                    	
                    if (data.previousTutorial == null || data.previousTutorial.Displayed || !data.requirePreviousToStart || _instance.settingUp == true)
                    {
                        // Sends coins and gems with the finish event; any exception is logged, so
                        // the page is still shown.
                        if (WillFinishTutorial(data))
                        {
                            try
                            {

                                KeyValuePair<string, object> param1 = new KeyValuePair<string, object>("totalCoins", Jalnovio.Singleton<GameController>.Instance.currentProfile.profileData.coins);
                                KeyValuePair<string, object> param2 = new KeyValuePair<string, object>("totalGems", Jalnovio.Singleton<GameController>.Instance.currentProfile.profileData.gems);

                                MGAnalytics.LogEvent("TutorialFinish", param1, param2);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError(e.Message + "\n" + e.Source + "\n" + e.StackTrace, _instance.gameObject);
                            }
                        }

                        // Pages set to wait are delayed while their previous page is still on
                        // screen.
                        if (data.previousTutorial != null && data.waitPreviousToEnd && _instance.mTutorialPopup.GetCurrentData() == data.previousTutorial)
                        {
                            _instance.WaitAndShowPanel(0.2f, data);
                            return;
                        }
						
                        // The event is raised before the popup shows, and the page is marked
                        // displayed right after.
                        Jalnovio.Singleton<GameEvents>.Instance.DisplayTutorial(data);
                        _instance.mTutorialPopup.Show(data);
                        data.Displayed = true;

                        // A predecessor set to finish on the next page completes only now.
                        if (data.previousTutorial != null && data.previousTutorial.finishOnNextTutorial)
                        {
                            data.previousTutorial.Finished = true;
                        }

                        // Pages with finishOnNextTutorial stay unfinished until the following page
                        // is shown.
                        if (!data.finishOnNextTutorial)
                        {
                            data.Finished = true;
                        }										
                    }
                }

            }
        }
    }

    /// <summary>
    /// Unknown ids and pages already displayed are ignored, so repeated requests by id show a page
    /// once.
    /// </summary>
    public static void ShowTutorialPopup(string tutorialId)
    {
        TutorialData data = GetTutorialData(tutorialId);
        if (data != null && !data.Displayed)
        {
            ShowTutorialPopup(data);
        }
    }

    public static bool AlreadyDisplayed(string tutId)
    {
        TutorialData data = GetTutorialData(tutId);
        if (data != null)
        {
            return data.Displayed;
        }

        return false;
    }

    /// <summary>
    /// True only for lastTutorialPage while it is not finished; with display off, IsFinished
    /// reports true, so this gives false.
    /// </summary>
    static bool WillFinishTutorial(TutorialData data)
    {
        return !IsFinished(data) && _instance != null && data == _instance.lastTutorialPage;
    }

    void WaitAndShowPanel(float waitTime, TutorialData data)
    {
        StartCoroutine(WaitAndShowPanelCoroutine(waitTime, data));
    }

    /// <summary>
    /// Real-time wait, so retries still run while time is paused.
    /// </summary>
    IEnumerator WaitAndShowPanelCoroutine(float waitTime, TutorialData data)
    {
        yield return new WaitForSecondsRealtime(waitTime);

        ShowTutorialPopup(data);
    }

    /// <summary>
    /// status needs at least dataList.Count entries; the same bool sets both Displayed and
    /// Finished. The last true entry decides the resume point: its nextTutorial if it finishes on
    /// next, otherwise none. Example: with [true, true, false] and page 1 finishing on next, page
    /// 1's next page is shown.
    /// </summary>
    public static void Load(List<bool> status)
    {
        if (_instance != null)
        {
            TutorialData latestFinished = null;

            if (_instance.clearProfilePrefs)
            {
                return;
            }

            for (int i = 0; i < _instance.dataList.Count; i++)
            {
                _instance.dataList[i].Displayed = status[i];
                _instance.dataList[i].Finished = status[i];
                if (status[i])
                {
                    if (_instance.dataList[i].finishOnNextTutorial && _instance.dataList[i].nextTutorial != null)
                    {
                        latestFinished = _instance.dataList[i].nextTutorial;
                    }
                    else
                    {
                        latestFinished = null;
                    }
                }
            }

			if (latestFinished!= null)
			{
				ShowTutorialPopup(latestFinished);
			}
        }
        else
        {
            Debug.LogError("Can't load tutorial stages. There's no 'TutorialManager' present on scene");
        }
    }

    /// <summary>
    /// Reports only the Finished flags, in dataList order; with no instance the list is empty.
    /// </summary>
    public static List<bool> GetTutorialPagesStatus()
    {
        List<bool> result = null;

        if (_instance != null)
        {
            result = new List<bool>(_instance.dataList.Count);
            for (int i = 0; i < _instance.dataList.Count; i++)
            {
                result.Add(_instance.dataList[i].Finished);
            }
        }
        else
        {
            result = new List<bool>();
        }


        return result;
    }

    public static bool AreMissionsUnlocked()
    {
        if (_instance == null || !_instance.display)
        {
            return true;
        }
		return true;
    }

    #endregion

    #region Helper Methods
    public static bool IsFinished(TutorialData data)
    {
        // No instance, or display off, counts as finished so callers are never blocked. data must
        // not be null otherwise.
        if (_instance == null || !_instance.display)
        {
            return true;
        }

        return data.Finished;
    }

    public static bool IsFinished(string tutorialID)
    {
        if (_instance == null || !_instance.display)
        {
            return true;
        }

        TutorialData data = GetTutorialData(tutorialID);
        if (data != null)
        {
            return data.Finished;
        }

        // An unknown id counts as not finished.
        return false;
    }

    /// <summary>
    /// Marks the page displayed and finished without showing it, and finishes its predecessor the
    /// same way a normal show would; unknown ids do nothing.
    /// </summary>
    public static void SkipTutorialPage(string tutorialId, bool ShowNext = false)
    {
        TutorialData data = GetTutorialData(tutorialId);
        if (data != null)
        {
            data.Displayed = true;
            data.Finished = true;
        }

        if (data == null)
        {
            return;
        }

        if (data.previousTutorial != null && data.previousTutorial.finishOnNextTutorial)
        {
            data.previousTutorial.Finished = true;
        }

        if (ShowNext && data.nextTutorial != null)
        {
            ShowTutorialPopup(data.nextTutorial);
        }
    }

    public static void ResetTutorialStates()
    {
        if (_instance != null)
        {
            for (int i = 0; i < _instance.dataList.Count; i++)
            {
                _instance.dataList[i].Displayed = false;
                _instance.dataList[i].Finished = false;
            }
        }
    }

    /// <summary>
    /// Linear search by id that returns the first match, or null when there is no instance or no
    /// match.
    /// </summary>
    public static TutorialData GetTutorialData(string tutorialID)
    {
        if (_instance != null)
        {
            for (int i = 0; i < _instance.dataList.Count; i++)
            {
                if (_instance.dataList[i].id == tutorialID)
                {
                    return _instance.dataList[i];
                }
            }
        }
        return null;
    }

	
    #endregion
}
