/*
 * Shows one in-app gem pack and starts its purchase when it is clicked. The labels are refilled
 * from product each time the object is enabled.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Jalnovio;
using UnityEngine;

public class GemsBox : MonoBehaviour, IPointerClickHandler
    {
    public Inapp product;
    public Text coinPrice;
    public Text buyPrice;
    public Text boxTitle;

    private void OnEnable()
    {
        boxTitle.text = product.packName;
        coinPrice.text = product.coinPrice.ToString();
        buyPrice.text = product.formatedPrice;
    }

    private void PurchaseSuccessful()
    {
        // The pack's coinPrice is the number of gems granted. AddCoins updates gems through ref,
        // and the profile is autosaved right after.
        MGPaymentSystem.GetInstance().AddCoins(product.coinPrice, ref Singleton<GameController>.Instance.currentProfile.profileData.gems);
        Profiles.GetInstance().SaveProfile(Singleton<GameController>.Instance.currentProfile, Profiles.SaveType.AUTOSAVE);
    }

    private void PurchaseFailed()
    {
    }

    public void OnPointerClick(PointerEventData eventData)
        {
        MGPaymentSystem.GetInstance().BuyProductID(product, gameObject);
    }
}
