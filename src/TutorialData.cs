/*
 * Describes one tutorial page for TutorialManager: its id, links to the previous and next pages
 * with ordering flags, text and popup layout, image, pause options and highlighted screen rects.
 * Displayed and Finished persist in PlayerPrefs under keys built from id, so their state outlives
 * the session and is shared by any assets with the same id. Each setter saves PlayerPrefs at once.
 * Anchor values from 0 to 1 are scaled by the current screen size to give pixel positions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "TutorialData", menuName = "Tutorials/Data")]
public class TutorialData : ScriptableObject
{
    /// <summary>
    /// Used for TutorialManager lookups by string and to build the PlayerPrefs keys, so it must be
    /// unique among pages.
    /// </summary>
    public string id; 
    [Tooltip("Won't display this page unless previous is already displayed (or there is no previous page)")]
    public TutorialData previousTutorial;
    public TutorialData nextTutorial;
    public string nextTutorialId;
    [Tooltip("Should it require the previous page to be displayed before this one can be displayed. / Should this page follow display order")]
    public bool requirePreviousToStart = true;
    [Tooltip("Is marked as finished when next tutorial page is displayed")]
    public bool finishOnNextTutorial = false;
    /// <summary>
    /// When TutorialManager skips this page as finished or blocked, it shows nextTutorial instead.
    /// </summary>
    public bool displayNextTutorial = false;
    /// <summary>
    /// While the popup still shows previousTutorial, TutorialManager retries showing this page
    /// every 0.2 s.
    /// </summary>
    public bool waitPreviousToEnd = false;

    public ScriptableObject[] unlocks;
   

    [TextArea(3, 20)]
    [Header("Text")]
    public string tutorialText;
    public TextAnchor textAlignment = TextAnchor.MiddleCenter;
    public int fontSize = 24;
    public bool forceCaps = true;
    [Range(0f, 1f)]
    [Header("Text Popup")]
    public float anchorPositionX;
    [Range(0f, 1f)]
    public float anchorPositionY;

    bool displayed = false;
    bool finished = false;
    /// <summary>
    /// An empty key means it has not been built yet; the first access builds it. For example, id
    /// "intro" gives "tutorial_step_intro_finished".
    /// </summary>
    string finishedPPKey = "";
    string displayedPPKey = "";


    public bool Displayed
    {
        get
        {
            if (String.IsNullOrEmpty(displayedPPKey))
            {
                displayedPPKey = "tutorial_step_" + id + "_displayed";
            }
            
            // A missing key reads as false, and so does any stored value other than 1.
            return PlayerPrefs.HasKey(displayedPPKey) && PlayerPrefs.GetInt(displayedPPKey) == 1;
        }
        set
        {
            if (String.IsNullOrEmpty(displayedPPKey))
            {
                displayedPPKey = "tutorial_step_" + id + "_displayed";
            }
            
            PlayerPrefs.SetInt(displayedPPKey, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public bool Finished
    {
        get
        {
            if (String.IsNullOrEmpty(finishedPPKey))
            {
                finishedPPKey = "tutorial_step_" + id + "_finished";
            }


            return PlayerPrefs.HasKey(finishedPPKey) && PlayerPrefs.GetInt(finishedPPKey) == 1;
        }
        set
        {
            if (String.IsNullOrEmpty(finishedPPKey))
            {
                finishedPPKey = "tutorial_step_" + id + "_finished";
            }

            PlayerPrefs.SetInt(finishedPPKey, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

	public Vector2 popupPosition;
    public Vector2 popupSize;
   

    [Header("Image")]
    public string imagePath;
    public Sprite image;
    public Vector2 imagePositionOffset = new Vector2(0, 0);
    public Vector2 imageScale = new Vector2(1, 1);

    [Header("Other")]
	public bool pauseGame = false;
    public float pauseDelayTime;
	public bool waitForStop=false;
	public float maxWaitDist=2;
    public float clampVehicleSpeed=50000;
    public float displayDelay = 0f;
    public bool passTouchThrough = false;


    //GFX/UI elemnets.
    [Serializable]
    public class RectData
    {
        [Range(0f, 1f)]
        public float bottomLeftAnchorX;
        [Range(0f, 1f)]
        public float bottomLeftAnchorY;
        public Vector2 bottomLeftOffset;
        [Range(0f, 1f)]
        public float topRightAnchorX;
        [Range(0f, 1f)]
        public float topRightAnchorY;
        public Vector2 topRightOffset;
        public Color color;
        public LineType lineType;
        public RectTransform gameObjectToFollow;

        public Vector2 BottomLeftAnchor
        {
            get
            {
                // Example: anchors 0.5 and 0.25 on a 1920×1080 screen give (960, 270).
                return new Vector2(bottomLeftAnchorX * Screen.width, bottomLeftAnchorY * Screen.height);
            }
        }
        public Vector2 TopRightAnchor
        {
            get { return new Vector2(topRightAnchorX * Screen.width, topRightAnchorY * Screen.height); }
        }
    }

    public enum LineType
    {
        Continous,
        Dotted
    }

    [Header("Marked areas")]
    public RectData[] rects;

    public bool debugEnabled = true;
    

    public Vector2 AnchorPosition
    {
        // Same scaling as RectData: fractions times the current screen width and height.
        get { return new Vector2(anchorPositionX * Screen.width, anchorPositionY * Screen.height); }
    }


}
