/*
 * Dialog that asks for a player name. It prefills the field with the system user name when that
 * name is usable, focuses the field and moves the caret to the end one frame later. Confirming
 * runs the base confirm first, then passes the field's text to OnInputConfirm.
 */
using Functional;
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class PlayerNameInputDialog : Dialog
{
	[Header("Player Name Input Dialog")]
	public TextMeshProUGUI TitleText;

	public TMP_InputField InputField;

	public event Action<string> OnInputConfirm;

	public static PlayerNameInputDialog Create(string text, Action<string> onInputConfirm = null, Action onCancel = null)
	{
		PlayerNameInputDialog playerNameInputDialog = (PlayerNameInputDialog)Dialog.Create("Dialogs/Player Name Input Dialog", null, onCancel, true, 1);
		playerNameInputDialog.OnInputConfirm += onInputConfirm;
		playerNameInputDialog.TitleText.text = text;
		string defaultName = GetDefaultName();
		if (defaultName != null)
		{
			playerNameInputDialog.InputField.text = defaultName;
		}
		playerNameInputDialog.InputField.ActivateInputField();
		playerNameInputDialog.StartCoroutine(MoveCursorAfterOneFrame(playerNameInputDialog.InputField));
		return playerNameInputDialog;
	}

	public override void Confirm()
	{
		if (IsInteractive)
		{
			base.Confirm();
			this.OnInputConfirm?.Invoke(InputField.text);
		}
	}

	public static string GetDefaultName()
	{
		string userName = Environment.UserName;
		// Generic names are compared ignoring case. Names of existing profiles are rejected only
		// on an exact, case-sensitive match, and any rejection returns null.
		if (userName != null && !string.Equals(userName, "somebody", StringComparison.OrdinalIgnoreCase) && !string.Equals(userName, "mobile", StringComparison.OrdinalIgnoreCase) && !string.Equals(userName, "unknown", StringComparison.OrdinalIgnoreCase) && !UserProfile.ListUsers().Any((string e) => e == userName))
		{
			return userName;
		}
		return null;
	}

	private static IEnumerator MoveCursorAfterOneFrame(TMP_InputField inputField)
	{
		// Waits one frame after ActivateInputField before moving the caret to the end of the
		// prefilled text.
		yield return null;
		inputField.MoveTextEnd(true);
	}
}
