using System;
using TMPro;

/// <summary>
/// A message with an OK button (wired to Confirm), and a title when one is given.
/// </summary>
public class InformationDialog : Dialog
{
	[UnityEngine.Header("Information Dialog")]
	public TextMeshProUGUI TitleText;
	public TextMeshProUGUI Text;

	public static InformationDialog Create(string text, string title = null, Action onConfirm = null, bool animated = true)
	{
		var dialog = (InformationDialog)Dialog.Create("Dialogs/Information Dialog", onConfirm, null, animated);
		dialog.Text.text = text;
		dialog.TitleText.text = title ?? "";
		dialog.TitleText.gameObject.SetActive(title != null);
		return dialog;
	}
}
