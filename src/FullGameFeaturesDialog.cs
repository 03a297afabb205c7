/*
 * Opens the full-game features dialog. Its confirm callback then opens the unlock dialog with
 * onAppUnlock.
 */
using System;

public class FullGameFeaturesDialog : Dialog
{
	public static FullGameFeaturesDialog Create(Action onAppUnlock = null)
	{
		return (FullGameFeaturesDialog)Dialog.Create("Dialogs/Full Game Features Dialog", delegate
		{
			UnlockFullVersionDialogBase.Create(onAppUnlock, null, null, null, true, true, false, false);
		}, null, true, 1);
	}
}
