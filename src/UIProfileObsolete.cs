/*
 * Profile screen that shows the coin count and switches between a perks subpanel and an assistants
 * subpanel, setting an animator flag on each switch. Outside garage mode, Open unloads streamed
 * assets and shows the perks side, while Resume shows the assistants side. In garage mode no
 * subpanel switch happens, and ClosePanel steps back instead of closing. While the object is
 * enabled it listens for coin changes and tweens the coin label toward the new total.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIProfileObsolete : Jalnovio.Panel
{
    public Text companyName;
    public Text levelNo;
    public Slider exp;
    public Text nextLevelExp;
    public Text perkPoints;
    public RectTransform items;
    public RectTransform perkPrefab;
    public Animator trucksAnimator;
    public GameObject perksPanel;
    public GameObject assistantsPanel;
    /// <summary>
    /// Garage mode skips asset unloading and subpanel switching in Open and Resume, and makes
    /// ClosePanel go back rather than close.
    /// </summary>
    public bool isGarage = false;


    public Text currentCrystals;
    public Text currentCoins;
    private string lastState;
    /// <summary>
    /// Length of the coin label tween.
    /// </summary>
    private float animationTime = 0.5f; // seconds
    private bool animateCoins = true;

    public override void Open(Dictionary<string, object> panelParams = null)
    {
        base.Open(panelParams);

        ShowPanel();

        // Asset unloading happens only when the stream manager instance exists, and only on Open,
        // not on Resume.
        if (!isGarage) {

            if (MGStreamManager.GetInstance() != null) {
                MGStreamManager.GetInstance().UnloadAssets(false); // unloads all assets if you know that you have downloaded it before
            }
            ChangePanel("profile");
        } 
    }

    public override void Resume()
    {
        base.Open();

        ShowPanel();

        if (!isGarage) {
            ChangePanel("assistants");
        }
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

        Profile profile = Jalnovio.Singleton<GameController>.Instance.currentProfile;

        if (profile != null)
        {

            currentCoins.text = profile.profileData.coins+"";

            // Children are destroyed from last to first; ShowPanel does not add anything back to
            // this container.
            int items_count = items.childCount-1;
            for(int i = items_count; i >= 0; i--){
                Destroy( items.GetChild(i).gameObject );
            }
            
        }

        gameObject.SetActive(true);

    }

    /// <summary>
    /// Only "assistants" selects the assistants view; any other name, including "profile", shows
    /// perks and sets IsProfile to true.
    /// </summary>
    public void ChangePanel(string panelName) {
         switch (panelName) {
            case "assistants":
                 perksPanel.SetActive(false);
                 assistantsPanel.SetActive(true);
                 trucksAnimator.SetBool("IsProfile", false);
                 break;
            default:
                 perksPanel.SetActive(true);
                 assistantsPanel.SetActive(false);
                 trucksAnimator.SetBool("IsProfile", true);
                 break;
         }
         lastState = panelName;
    }

    private void HidePanel()
    {

        gameObject.SetActive(false);
    }

    public void PressInviteFriendsButton()
    {
    }

    public void PressTwitterButton()
    {
    }

    public void PressFacebookButton()
    {
    }

    public void PressLeaderboardButton()
    {
    }
    
    
    public void ExpPiontUpdate () {

    }

    /// <summary>
    /// Subscribing while enabled and unsubscribing on disable means a hidden panel does not react
    /// to coin changes.
    /// </summary>
    void OnEnable() {
        MGPaymentSystem.OnCoinChange += UpdateCoins;
    }
    
    void OnDisable() {
        MGPaymentSystem.OnCoinChange -= UpdateCoins;
    }

    /// <summary>
    /// The current label text is the tween's starting value. For example, "120" with a new total of
    /// 200 counts from 120 to 200 over half a second, truncating each step. Text that is not an
    /// integer is replaced at once. Estimated time keeps the tween running from real time instead
    /// of scaled game time.
    /// </summary>
    void UpdateCoins() {

        int newValue = Jalnovio.Singleton<GameController>.Instance.currentProfile.profileData.coins;

        if(animateCoins){
            int currentValue = 0;
            if (int.TryParse(currentCoins.text, out currentValue)) {
                LeanTween.value(currentCoins.gameObject, currentValue, newValue, animationTime).setOnUpdate((float val) => {
                    currentCoins.text = ((int)val).ToString();
                }).setUseEstimatedTime(true);
            } else {
                currentCoins.text = newValue.ToString();
            }
        }

    }


    void Testing()
    {
        if (MGPlayerPrefs.HasKey("currentProfile", false))
        {
            Jalnovio.Singleton<GameController>.Instance.currentProfile = Profiles.GetInstance().GetProfileByID(MGPlayerPrefs.GetString("currentProfile"));
            return;
        }
        // If user is new, load default values from config manager
        

        Profile profile = new Profile();
        Jalnovio.Singleton<GameController>.Instance.currentProfile = profile;
        profile.profileData.coins = Jalnovio.Singleton<GameController>.Instance.environmentConfiguration.startCoinsValue;
        profile.profileData.gems = Jalnovio.Singleton<GameController>.Instance.environmentConfiguration.startGemsValue;
        Profiles.GetInstance().SaveProfile(profile, Profiles.SaveType.AUTOSAVE);
    }

    public void LoginToFacebook()
    {
    }


    /// <summary>
    /// The garage variant returns to the previous panel, and the other variant closes through the
    /// panel manager.
    /// </summary>
    public void ClosePanel () {
        
        if(isGarage){
            Jalnovio.PanelsManager.Instance.Back();
        }else{
            Jalnovio.PanelsManager.Instance.Close();
        }
       
        
    }
}
