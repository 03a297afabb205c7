using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class FollowBottomEdge : MonoBehaviour
{
	[SerializeField]
	private Vector3 basePosition;

	public void Follow(RectTransform rectTrans)
	{
		Vector2 vector = basePosition;
		// Moves down by half the height of the tracked rect, for example a height of 200 puts it
		// 100 units below basePosition.
		vector.y -= rectTrans.rect.height / 2f;
		transform.localPosition = vector;
	}
}
