using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One exercise on the totem-details screen. Its button shows the piece of the medal won; the
/// playable pieces are chained to their neighbours, so the sheet can move between them.
/// </summary>
public class TotemPiece : MonoBehaviour
{
	public Button PieceButton;
	public TextMeshProUGUI NameText;

	public ExerciseInfo ExerciseInfo { get; set; }
	/// <summary>Null when there is no playable exercise after this one.</summary>
	public TotemPiece NextPiece { get; set; }
	/// <summary>Null when there is no playable exercise before this one.</summary>
	public TotemPiece PreviousPiece { get; set; }
}
