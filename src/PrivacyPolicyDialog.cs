/*
 * Privacy policy dialog built on AcceptDialog. Its confirm button is shown only while the accept
 * toggle is on.
 */
using System;
using UnityEngine.UI;

public class PrivacyPolicyDialog : AcceptDialog
{
	public static PrivacyPolicyDialog Create(Action onConfirm = null)
	{
		string title = Language.Get("privacy-policy-dialog-title");
		string confirmText = Language.Get("privacy-policy-dialog-accept");
		const string url = "https://www.vendor.example/privacy";
		return (PrivacyPolicyDialog)AcceptDialog.Create("Dialogs/Privacy Policy Dialog", title, confirmText, url, onConfirm);
	}

	protected override void OnToggleValueChanged(bool value)
	{
		// Turning the toggle off hides the button again, so confirming needs the toggle on.
		ConfirmButton.gameObject.SetActive(value);
	}
}
