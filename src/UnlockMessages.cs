/*
 * Shows the full-version unlocked message. When the license has an expiry date, it adds that date
 * on a new line formatted yyyy/MM/dd.
 */
using System;

public static class UnlockMessages
{
	public static void DisplayFullVersionUnlockedMessage(Action onConfirm = null)
	{
		string text = Language.Get("full-app-unlocked");
		if (Userdata.HasLicenseExpirationDate())
		{
			text += "\n";
			text += string.Format(Language.Get("key-checker/license-expires-on"), Userdata.License.ExpirationDate.Value.ToString("yyyy/MM/dd"));
		}
		InformationDialog.Create(text, null, onConfirm, false);
	}
}
