using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks for a licence's id and key and checks them with the licence checker: the server's refusal
/// is shown and the dialog stays; a valid licence closes it and is reported. Its prefab holds the
/// game's InsertLicenseDialog.
/// </summary>
public abstract class InsertLicenseDialogBase : Dialog
{
	[Header("Insert License Dialog Base")]
	[SerializeField] private TMP_InputField idInputField;
	[SerializeField] private TMP_InputField keyInputField;
	[SerializeField] private Button cancelButton;
	[SerializeField] private Button exitButton;

	private Action<LicenseCheckResponse> onLicenseInserted;
	private Action onExit;
	private Dialog pleaseWaitDialog;

	protected abstract ILicenseChecker LicenseChecker { get; }

	public static InsertLicenseDialogBase Create(Action<LicenseCheckResponse> onLicenseInserted, Action onCancel = null, Action onExit = null, bool withCancel = true, bool withExit = false)
	{
		var dialog = (InsertLicenseDialogBase)Dialog.Create("Dialogs/Insert License Dialog", null, onCancel);
		dialog.onLicenseInserted = onLicenseInserted;
		dialog.onExit = onExit;
		dialog.cancelButton.gameObject.SetActive(withCancel);
		dialog.exitButton.gameObject.SetActive(withExit);
		return dialog;
	}

	protected override void Start()
	{
		base.Start();
		exitButton.onClick.AddListener(OnExitButtonClick);
	}

	/// <summary>
	/// Confirm checks the licence with the server while a message asks the player to wait.
	/// </summary>
	public override void Confirm()
	{
		if (!IsInteractive || pleaseWaitDialog != null)
			return;

		pleaseWaitDialog = InformationDialog_WithoutInteraction.Create(Language.Get("key-checker/connecting"));
		StartCoroutine(LicenseChecker.CheckLicenseWithServer(idInputField.text, keyInputField.text, OnLicenseCheckResponse));
	}

	private void OnLicenseCheckResponse(LicenseCheckMessage message, LicenseCheckResponse response)
	{
		pleaseWaitDialog.Close(false);
		pleaseWaitDialog = null;

		if (response == null)
		{
			InformationDialog.Create(message.Message);
			return;
		}

		Close(false);
		onLicenseInserted?.Invoke(response);
	}

	protected virtual void OnExitButtonClick()
	{
		onExit?.Invoke();
	}
}
