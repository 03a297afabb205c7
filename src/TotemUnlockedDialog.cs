/*
 * Dialog announcing an unlocked totem, showing the totem's sprite and numbered label. Cancel is
 * treated the same as confirm.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TotemUnlockedDialog : Dialog
{
	[Header("Totem Unlocked Dialog")]
	public Image TotemImage;

	public TextMeshProUGUI TextLarge;

	public TextMeshProUGUI TextSmall;

	public AudioSource AudioSource;

	public static TotemUnlockedDialog Create(int totemNum, Action onConfirm = null)
	{
		TotemUnlockedDialog totemUnlockedDialog = (TotemUnlockedDialog)Dialog.Create("Dialogs/Totem Unlocked Dialog", onConfirm, null, true, 1);
		totemUnlockedDialog.Setup(totemNum);
		return totemUnlockedDialog;
	}

	private void Setup(int totemNum)
	{
		// The sprite path uses the number directly, so for totemNum 3 it loads
		// "Totems/Sprites/Totem 3" from Resources.
		TotemImage.sprite = Resources.Load<Sprite>("Totems/Sprites/Totem " + totemNum);
		TextSmall.text = string.Format(Language.Get("totem-x"), totemNum);
		TextLarge.text = Language.Get("unlock-totem-title");
	}

	public override void Cancel()
	{
		// Dismissing goes through the confirm path, so onConfirm runs either way.
		Confirm();
	}
}
