/*
 * Reloads the active scene after a purchase completes or purchases are restored, but only if the
 * full-game feature is available by then. Listeners live from Awake to OnDestroy.
 */
using AssetLoaders;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ReloadSceneOnAppUnlocked : MonoBehaviour
{
	void Awake()
	{
		Events.AddListener<ClassplashIAP.OnPurchaseComplete>(OnPurchaseComplete);
		Events.AddListener<ClassplashIAP.OnPurchasesRestored>(OnRestorePurchases);
	}

	void OnDestroy()
	{
		Events.RemoveListener<ClassplashIAP.OnPurchaseComplete>(OnPurchaseComplete);
		Events.RemoveListener<ClassplashIAP.OnPurchasesRestored>(OnRestorePurchases);
	}

    void OnPurchaseComplete(ClassplashIAP.OnPurchaseComplete ev)
    {
    	ReloadSceneIfAppUnlocked();
    }

    void OnRestorePurchases(ClassplashIAP.OnPurchasesRestored ev)
    {
    	ReloadSceneIfAppUnlocked();
    }

    void ReloadSceneIfAppUnlocked()
    {
    	// Loading the current scene by name restarts it, so its setup runs again with the new
    	// features.
    	if(Userdata.HasFeature(AppFeatures.FullGame))
    		SceneLoader.LoadScene(SceneManager.GetActiveScene().name);
    }
}

namespace AssetLoaders
{
}
