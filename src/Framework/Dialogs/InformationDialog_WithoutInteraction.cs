using TMPro;

/// <summary>
/// A message without buttons (such as "please wait"); the code that opens it closes it.
/// </summary>
public class InformationDialog_WithoutInteraction : Dialog
{
	[UnityEngine.Header("Information Dialog Without Interaction")]
	public TextMeshProUGUI Text;

	public static InformationDialog_WithoutInteraction Create(string text)
	{
		var dialog = (InformationDialog_WithoutInteraction)Dialog.Create("Dialogs/Information Dialog Without Interaction");
		dialog.Text.text = text;
		return dialog;
	}
}
