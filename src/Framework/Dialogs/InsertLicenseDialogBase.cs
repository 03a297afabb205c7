using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks for a licence's id and key and checks them with the licence checker; its prefab holds the
/// game's InsertLicenseDialog.
/// </summary>
public abstract class InsertLicenseDialogBase : Dialog
{
	[Header("Insert License Dialog Base")]
	[SerializeField] private Button exitButton;

	private Action<LicenseCheckResponse> onLicenseInserted;

	protected abstract ILicenseChecker LicenseChecker { get; }

	public static InsertLicenseDialogBase Create(Action<LicenseCheckResponse> onLicenseInserted, Action onCancel = null, Action onExit = null, bool withCancel = true, bool withExit = false)
	{
		var dialog = (InsertLicenseDialogBase)Dialog.Create("Dialogs/Insert License Dialog", null, onCancel);
		dialog.onLicenseInserted = onLicenseInserted;
		dialog.exitButton.gameObject.SetActive(withExit);
		return dialog;
	}

	protected override void Start()
	{
		base.Start();
		exitButton.onClick.AddListener(OnExitButtonClick);
	}

	protected virtual void OnExitButtonClick()
	{
	}
}
