using System;
using TMPro;

/// <summary>
/// A question with Yes (wired to Confirm) and No (wired to Cancel).
/// </summary>
public class ConfirmationDialog : Dialog
{
	[UnityEngine.Header("Confirmation Dialog")]
	public TextMeshProUGUI Text;

	public static ConfirmationDialog Create(string text, Action onAccept = null, Action onCancel = null)
	{
		var dialog = (ConfirmationDialog)Dialog.Create("Dialogs/Confirmation Dialog", onAccept, onCancel);
		dialog.Text.text = text;
		return dialog;
	}
}
