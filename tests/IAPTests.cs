/*
 * Checks vg_IAPManagers and vg_IAPProductButton against the Unity IAP stub, which declines
 * purchases unless approvePurchases is set. Each test starts with a consumable "coins" at index 0
 * and a non-consumable "no_ads" at index 1. Every failure is recorded as "id: message", and
 * console output, where the stub's Debug.Log writes, is captured for the log asserts. The store
 * controller and the stub's switches are static, so the constructor resets them before each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using WelbeVel.IAP;
using Xunit;

public class IAPTests
{
    vg_IAPManagers manager = Scene.Make<vg_IAPManagers>();
    StringWriter log = new StringWriter();
    List<string> failed = new List<string>();

    public IAPTests()
    {
        // Each test has to begin uninitialized, since some asserts expect failures before
        // StartStore.
        ForgetStore();
        UnityPurchasing.approvePurchases = false;
        Application.platform = RuntimePlatform.LinuxPlayer;
        // Redirects console output into log for the asserts; the stub's Debug.Log writes there
        // too.
        Console.SetOut(log);
        manager.products.Add(new vg_IAPManagers.IAPProduct { productID = "coins", price = 0.99f, readableName = "Coins" });
        manager.products.Add(new vg_IAPManagers.IAPProduct { productID = "no_ads", productType = ProductType.NonConsumable, price = 2.5f, readableName = "No ads" });
        manager.onFailPurchase.AddListener((message, product) => failed.Add(product.productID + ": " + message));
    }

    /// The store controller is static in vg_IAPManagers: forget it, so that the store is not initialized.
    static void ForgetStore()
    {
        foreach (string field in new[] { "m_StoreController", "m_StoreExtensionProvider" })
            typeof(vg_IAPManagers).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    void StartStore()
    {
        Scene.Send("Awake", manager);
        Scene.Send("Start", manager);
    }

    [Fact]
    public void StoreStartsWithTheProductsAndFailsWithoutAny()
    {
        StartStore();
        Assert.Contains("OnInitialized: PASS", log.ToString());

        // The controller is cleared again so that the empty manager starts uninitialized; with no
        // products configured, the stub fails with NoProductsAvailable.
        ForgetStore();
        vg_IAPManagers empty = Scene.Make<vg_IAPManagers>();
        List<string> reasons = new List<string>();
        empty.onInitializeFail.AddListener(reasons.Add);
        Scene.Send("Awake", empty);
        Scene.Send("Start", empty);

        Assert.Equal(new[] { "NoProductsAvailable" }, reasons);
    }

    [Fact]
    public void UnpaidStoreDeclinesPurchasesByIdIndexAndProduct()
    {
        StartStore();

        manager.BuyProduct("no_ads");
        manager.BuyProduct(0);
        manager.BuyProduct(manager.products[1]);

        string declined = ": Fail to purchase product. PurchaseFailureReason:PaymentDeclined";
        Assert.Equal(new[] { "no_ads" + declined, "coins" + declined, "no_ads" + declined }, failed);
    }

    [Fact]
    public void PurchaseFailsForUnknownProductAndBeforeInitialization()
    {
        // Bought before StartStore, so the store is not yet initialized.
        manager.BuyProduct(0);
        StartStore();
        // gems is in no configured list, so the stub's WithID finds no product for it.
        manager.BuyProduct(new vg_IAPManagers.IAPProduct { productID = "gems" });

        Assert.Equal(new[] { "coins: FAIL. To initialize.",
            "gems: FAIL. Not purchasing product, either is not found or is not available for purchase" }, failed);
    }

    [Fact]
    public void ApprovedPurchaseReachesOnPurchaseOrOnUnrecognizedPurchase()
    {
        StartStore();
        UnityPurchasing.approvePurchases = true;
        List<string> heard = new List<string>();
        manager.onPurchase.AddListener(product => heard.Add("bought " + product.productID));
        manager.onUnrecognizedPurchase.AddListener((message, id) => heard.Add(message + id));

        manager.BuyProduct("coins");
        // Removed from the manager's list but still configured in the store, so the approved
        // purchase comes back for an id the manager no longer knows.
        vg_IAPManagers.IAPProduct removed = manager.products[1];
        manager.products.Remove(removed);
        manager.BuyProduct(removed);

        Assert.Equal(new[] { "bought coins", "ProcessPurchase: FAIL. Unrecognized product:no_ads" }, heard);
        Assert.Empty(failed);
    }

    [Fact]
    public void RestoreNeedsInitializationAndAnApplePlatform()
    {
        manager.RestorePurchases();
        StartStore();
        manager.RestorePurchases();
        // The third call runs on an Apple platform, where the restore goes ahead; the stub's
        // RestoreTransactions answers true at once.
        Application.platform = RuntimePlatform.IPhonePlayer;
        manager.RestorePurchases();

        Assert.Contains("RestorePurchases FAIL. Not initialized.", log.ToString());
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = LinuxPlayer", log.ToString());
        Assert.Contains("RestorePurchases continuing: True", log.ToString());
    }

    [Fact]
    public void ButtonShowsItsProductBuysItOnceAtATimeAndHearsOnlyItsAnswers()
    {
        vg_IAPProductButton button = Scene.Make<vg_IAPProductButton>();
        button.IAPProductIndex = 1;
        button.readableNameText = button.gameObject.AddComponent<Text>();
        button.priceText = button.gameObject.AddComponent<Text>();
        List<string> heard = new List<string>();
        button.onFailPurchase.AddListener((message, product) => heard.Add("failed " + product.productID));
        button.onPurchase.AddListener(product => heard.Add("bought " + product.productID));
        // Registered after the constructor's listener, so failed already holds the first failure
        // when this runs: the button is clicked again while its own purchase is still failing, and
        // the asserts expect no second purchase.
        manager.onFailPurchase.AddListener((message, product) => { if (failed.Count == 1) button.OnPointerClick(null); });
        Scene.Send("Awake", manager, button);
        Scene.Send("Start", manager, button);
        Assert.Equal("No ads", button.readableNameText.text);
        // float.ToString follows the current culture, so the expected text is built the same way
        // rather than written out.
        Assert.Equal(2.5f.ToString(), button.priceText.text);

        button.OnPointerClick(null);
        // Purchases started outside the button, first declined and then approved, must not reach
        // the button's listeners.
        manager.BuyProduct("coins");
        UnityPurchasing.approvePurchases = true;
        button.OnPointerClick(null);
        manager.BuyProduct("coins");

        Assert.Equal(new[] { "no_ads", "coins" }, failed.ConvertAll(f => f.Split(':')[0]));
        Assert.Equal(new[] { "failed no_ads", "bought no_ads" }, heard);
    }
}
