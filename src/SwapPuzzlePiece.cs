/*
 * Raises PuzzlePieceClickedEvent carrying this piece whenever a pointer presses it, so the
 * controller handles selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SwapPuzzlePiece : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        Events.Raise(new PuzzlePieceClickedEvent()
        {
            PieceObject = gameObject
        });
    }
}
