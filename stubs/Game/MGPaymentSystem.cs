// Stand-in for the payment system (MGPaymentSystem): coin purchases are real arithmetic on the balance passed by ref; the app store (BuyProductID) is not rebuilt and answers unpaid.
using System;
using UnityEngine;

public class MGPaymentSystem {
    public delegate void CoinChangeAction();

    public static event CoinChangeAction OnCoinChange;

    // Only a test's own code may set this; the store then answers paid.
    public static bool storeAnswersPaid;

    static readonly MGPaymentSystem instance = new MGPaymentSystem();

    public static MGPaymentSystem GetInstance() {
        return instance;
    }

    public void AddCoins(int amount, ref int coins) {
        coins += amount;
        OnCoinChange?.Invoke();
    }

    public void BuyProductID(Inapp product, GameObject receiver) {
        receiver.SendMessage(storeAnswersPaid ? "PurchaseSuccessful" : "PurchaseFailed");
    }

    public void InternalPurchase<T>(Inapp inapp, ref int coins, Action<T> onSuccess, T target, Action onFailure, int quantity) {
        int cost = inapp.coinPrice * quantity;
        if (coins < cost) {
            onFailure();
            return;
        }
        coins -= cost;
        onSuccess(target);
        OnCoinChange?.Invoke();
    }

    public void InternalPurchaseDebet<T>(Inapp inapp, ref int coins, Action<T> onSuccess, T target, int quantity) {
        coins -= inapp.coinPrice * quantity;
        onSuccess(target);
        OnCoinChange?.Invoke();
    }
}
