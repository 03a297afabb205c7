using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A document to accept: its title, a link that opens it, a toggle, and the accept button (wired to
/// Confirm), which takes clicks only while the toggle is on.
/// </summary>
public class AcceptDialog : Dialog
{
	[Header("Accept Dialog")]
	public TextMeshProUGUI TitleText;
	public Button ConfirmButton;
	public TextMeshProUGUI ConfirmText;
	public Toggle Toggle;
	public Button LinkButton;

	private string url;

	public static AcceptDialog Create(string prefabPath, string title, string confirmText, string url, Action onConfirm = null)
	{
		var dialog = (AcceptDialog)Dialog.Create(prefabPath, onConfirm);
		dialog.TitleText.text = title;
		dialog.ConfirmText.text = confirmText;
		dialog.url = url;
		return dialog;
	}

	private void Awake()
	{
		LinkButton.onClick.AddListener(() => Application.OpenURL(url));
		Toggle.onValueChanged.AddListener(OnToggleValueChanged);
		OnToggleValueChanged(Toggle.isOn);
	}

	protected virtual void OnToggleValueChanged(bool value)
	{
		ConfirmButton.interactable = value;
	}
}
