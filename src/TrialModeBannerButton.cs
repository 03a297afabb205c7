/*
 * A button that opens the unlock-full-version dialog when clicked, with its listener added in the
 * constructor.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrialModeBannerButton : Button {

	TrialModeBannerButton() {
		onClick.AddListener(OnTrialModeBannerClick);
	}

	private void OnTrialModeBannerClick() {
		UnlockFullVersionDialogBase.Create(null, null, null, null, true, true, false, true);
	}
	
}
