/*
 * Unlock dialog offering purchase, license entry and exit. Purchases go to a web page after
 * confirmation, or through the store's purchasing module. A purchase or restore leads to the
 * unlocked message only when the full-version feature is then present. Confirming that message
 * calls the base OnAppUnlocked.
 */
using System;
using TMPro;
using UnityEngine;

public class UnlockFullVersionDialog : UnlockFullVersionDialogBase
{
	[Header("Unlock Full Version Dialog")]
	[SerializeField]
	private TextMeshProUGUI titleText;

	[SerializeField]
	private GameObject purchaseButtonParent;

	protected override bool HasFullVersion => Userdata.HasFeature(AppFeatures.FullVersion);

	protected override void Start()
	{
		base.Start();
		titleText.text = string.Format(Language.Get("how-to-unlock-app"), Language.Get("app-name"));
		// These subscriptions route store results into CheckAppUnlock.
		purchasingModule.OnPurchaseSuccess += OnPurchaseSuccess;
		purchasingModule.OnPurchasesRestored += OnPurchasesRestored;
	}

	protected override void OnPurchaseButtonClick()
	{
		if (IsInteractive)
		{
			if (IsNonStoreVersion())
			{
				// The web purchase page is opened only after the user confirms the redirection.
				ConfirmationDialog.Create(Language.Get("url-redirection"), delegate
				{
					Application.OpenURL("https://www.vendor.example/rhythmicvillage/iap-purchase/rhythmicvillage");
				});
			}
			else if (purchasingModule.IsInitialized())
			{
				purchasingModule.InitiatePurchase(IAPConfig_Static.FullVersionIDOld);
			}
			else
			{
				// Shown when the purchasing module is not initialized, so no purchase can start.
				purchasingModule.DisplayBillingUnavailableMessage();
			}
		}
	}

	private bool IsNonStoreVersion()
	{
		return true;
	}

	protected override void OnLicenseButtonClick()
	{
		if (IsInteractive)
		{
			InsertLicenseDialogBase.Create(OnLicenseInserted, null, null, true, false);
		}
	}

	protected override void OnExitButtonClick()
	{
		if (IsInteractive)
		{
			// As in InsertLicenseDialog, the base exit handling runs first and the application
			// exits after it, both only once the user confirms.
			ConfirmationDialog confirmationDialog = ConfirmationDialog.Create(string.Format(Language.Get("main-menu-really-exit"), Language.Get("app-name")));
			confirmationDialog.OnEndAnimationAfterConfirm += base.OnExitButtonClick;
			confirmationDialog.OnEndAnimationAfterConfirm += UnityUtils.ExitApplication;
		}
	}

	private void OnPurchaseSuccess(string storeID)
	{
		CheckAppUnlock();
	}

	private void OnPurchasesRestored()
	{
		CheckAppUnlock();
	}

	private void CheckAppUnlock()
	{
		// A purchase or restore that did not grant the full version shows nothing.
		if (HasFullVersion)
		{
			UnlockMessages.DisplayFullVersionUnlockedMessage(base.OnAppUnlocked);
		}
	}

	private void OnLicenseInserted(LicenseCheckResponse response)
	{
		// Unlike a purchase, an inserted license closes this dialog and shows the message without
		// checking HasFullVersion.
		Close(false);
		UnlockMessages.DisplayFullVersionUnlockedMessage(base.OnAppUnlocked);
	}
}
