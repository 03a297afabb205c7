using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the languages by their own names; choosing one gives it to the active profile, saves the
/// profile and confirms the dialog.
/// </summary>
public class LanguageChooserDialog : Dialog
{
	[Header("Language Chooser Dialog")]
	[SerializeField] private Transform languagesParent;
	[SerializeField] private Button languageButtonPrefab;

	public static LanguageChooserDialog Create(Action onLanguageChosen = null)
	{
		return (LanguageChooserDialog)Dialog.Create("Dialogs/Language Chooser Dialog", onLanguageChosen);
	}

	private void Awake()
	{
		foreach (LanguageZone zone in Enum.GetValues(typeof(LanguageZone)))
		{
			var button = Instantiate(languageButtonPrefab, languagesParent, false);
			button.name = zone.ToNativeName();
			var label = button.GetComponentInChildren<TextMeshProUGUI>();
			if (label != null)
				label.text = zone.ToNativeName();
			button.onClick.AddListener(() => Choose(zone));
		}
	}

	private void Choose(LanguageZone zone)
	{
		if (!IsInteractive)
			return;

		UserProfile.Active.Language = zone;
		UserProfile.Active.Save();
		Confirm();
	}
}
