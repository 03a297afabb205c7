using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// How to unlock the full version: buy it, enter a licence, or (where offered) skip for now; exit
/// leaves the app. Its prefab holds the game's UnlockFullVersionDialog.
/// </summary>
public class UnlockFullVersionDialogBase : Dialog
{
	[Header("Unlock Full Version Dialog Base")]
	[SerializeField] private Button purchaseButton;
	[SerializeField] private Button licenseButton;
	[SerializeField] private GameObject unlockByDonationMenuButton;
	[SerializeField] private Button skipButton;
	[SerializeField] private Button exitButton;

	protected readonly PurchasingModule purchasingModule = new PurchasingModule();

	private Action onUnlockDone;
	private Action onSkip;
	private Action onExit;

	protected virtual bool HasFullVersion => false;

	/// <summary>
	/// onClose runs when the dialog is closed with its close button (Cancel), onSkip after Skip,
	/// onUnlockDone once the app is unlocked. A dialog with noDispose is hidden, not destroyed, when
	/// it closes.
	/// </summary>
	public static UnlockFullVersionDialogBase Create(Action onUnlockDone = null, Action onClose = null, Action onSkip = null, Action onExit = null, bool showKeyCheckerMenu = true, bool showUnlockByDonationMenu = true, bool showUnlockByDonationMenuButton = false, bool withSkip = false, bool noDispose = false)
	{
		var dialog = (UnlockFullVersionDialogBase)Dialog.Create("Dialogs/Unlock Full Version Dialog", null, onClose);
		dialog.onUnlockDone = onUnlockDone;
		dialog.onSkip = onSkip;
		dialog.onExit = onExit;
		dialog.licenseButton.gameObject.SetActive(showKeyCheckerMenu);
		dialog.purchaseButton.gameObject.SetActive(showUnlockByDonationMenu);
		dialog.unlockByDonationMenuButton.SetActive(showUnlockByDonationMenuButton);
		dialog.skipButton.gameObject.SetActive(withSkip);
		dialog.DestroyOnClose = !noDispose;
		return dialog;
	}

	protected override void Start()
	{
		base.Start();
		purchaseButton.onClick.AddListener(OnPurchaseButtonClick);
		licenseButton.onClick.AddListener(OnLicenseButtonClick);
		skipButton.onClick.AddListener(OnSkipButtonClick);
		exitButton.onClick.AddListener(OnExitButtonClick);
	}

	protected virtual void OnPurchaseButtonClick()
	{
	}

	protected virtual void OnLicenseButtonClick()
	{
	}

	protected virtual void OnExitButtonClick()
	{
		onExit?.Invoke();
	}

	private void OnSkipButtonClick()
	{
		if (IsInteractive)
		{
			Close(false);
			onSkip?.Invoke();
		}
	}

	/// <summary>
	/// The app has been unlocked: the dialog closes if it is still open and onUnlockDone runs.
	/// </summary>
	protected void OnAppUnlocked()
	{
		Close(false);
		onUnlockDone?.Invoke();
	}
}
