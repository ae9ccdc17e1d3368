// The start: plays Unity's part (makes the scene's GameObjects, fills what the inspector would, sends Awake then
// Start), then does what the player and the rest of the game would, printing what the listeners hear.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.IAP;
using WelbeVel.iCloud;
using WelbeVel.Menus;
using static AchievementsManager;

// Every GameObject made here, in creation order; Awake and Start are later sent through this list
// in that same order.
List<GameObject> scene = new List<GameObject>();
// Nothing is woken here, because the stub's AddComponent runs no Awake, so the SendMessage calls
// below play that part.
T Make<T>(string name) where T : Component, new()
{
    GameObject gameObject = new GameObject(name);
    scene.Add(gameObject);
    return gameObject.AddComponent<T>();
}

LoadingScreen loadingScreen = Make<LoadingScreen>("LoadingScreen");
SocialManager social = Make<SocialManager>("SocialManager");
AchievementsManager achievements = Make<AchievementsManager>("AchievementsManager");
// Each tuple fills both the manager's achievement and SocialManager's mapping from its GlobalID to
// the service id, so progress on park_5 can be reported as CgkI_park.
foreach (var (globalID, type, endPoints, id) in new[] { ("park_5", AchievementsType.ParkCar, 5, "CgkI_park"),
    ("drive_100", AchievementsType.DriveDistance, 100, "CgkI_drive"), ("play_60", AchievementsType.PlayMinutes, 60, "CgkI_play") })
{
    achievements.achievements.Add(new Achievement { GlobalID = globalID, type = type, name = globalID, endPoints = endPoints, reward = 100 });
    social.achievementIDs.Add(new SocialManager.AchievementID { GlobalID = globalID, id = id });
}

vg_IAPManagers store = Make<vg_IAPManagers>("IAPManager");
store.products.Add(new vg_IAPManagers.IAPProduct { productID = "coins_1000", productType = UnityEngine.Purchasing.ProductType.Consumable, price = 0.99f, readableName = "1000 coins" });
store.products.Add(new vg_IAPManagers.IAPProduct { productID = "no_ads", productType = UnityEngine.Purchasing.ProductType.NonConsumable, price = 2.99f, readableName = "No ads" });
store.onInitializeFail.AddListener(reason => Console.WriteLine("> store failed to start: " + reason));
vg_IAPProductButton button = Make<vg_IAPProductButton>("BuyButton");
// Both Text components sit on the button's own GameObject and are assigned directly rather than
// looked up.
button.readableNameText = button.gameObject.AddComponent<Text>();
button.priceText = button.gameObject.AddComponent<Text>();
button.onPurchase.AddListener(product => Console.WriteLine("> button: bought " + product.productID));
button.onFailPurchase.AddListener((message, product) => Console.WriteLine("> button: " + message + " (" + product.productID + ")"));

Make<iCloudGameSaving>("iCloud");
Make<iCloudGetDataBack>("iCloudGetDataBack");
iCloudGameSaving.OnLoadedDataCompleted += () => Console.WriteLine("> cloud data loaded");
iCloudGameSaving.OnGameSaved += saved => Console.WriteLine("> cloud saved: " + saved);

scene.ForEach(gameObject => gameObject.SendMessage("Awake"));
// These listeners are attached between Awake and Start, so they are in place when the sign-in
// during Start reaches AltStart.
achievements.onNotification += achievement => Console.WriteLine("> achievement completed: " + achievement.name);
achievements.OnAchievementsLoaded += () => Console.WriteLine("> synced: " + string.Join(", ", achievements.SyncedAchievements.ConvertAll(a => a.myAchievement.GlobalID + " " + a.state + " " + a.percentCompleted + "%")));
achievements.onAchievementsToClaim += count => Console.WriteLine("> achievements to claim: " + count);
scene.ForEach(gameObject => gameObject.SendMessage("Start"));
Console.WriteLine("> button shows: " + button.readableNameText.text + " for " + button.priceText.text);

// Five steps of 1 reach park_5's endPoints of 5.
for (int parked = 0; parked < 5; parked++)
    achievements.ProgressAchievement(AchievementsType.ParkCar, 1);
// The Play Games stub adds every increment it receives for an id to a running total.
Console.WriteLine("> Google Play Games steps for CgkI_park: " + GooglePlayGames.PlayGamesPlatform.Instance.steps["CgkI_park"]);

achievements.DrivenDistance = 42;
loadingScreen.LoadScene("Level2");
achievements.GetSocialAchievements();

// The stub store declines unless UnityPurchasing.approvePurchases is set, so the button's
// onFailPurchase listener is the one that prints.
button.OnPointerClick(new UnityEngine.EventSystems.PointerEventData());
// Application.platform is LinuxPlayer in the stub, so the restore is refused, as IAPTests also
// checks.
store.RestorePurchases();

iCloudGameSaving.SetInt("totalmoney", 1500);
iCloudGameSaving.SaveData();
Console.WriteLine("> totalmoney: " + iCloudGameSaving.GetInt("totalmoney", -1));
