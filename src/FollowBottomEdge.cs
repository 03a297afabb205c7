/*
 * Places this object below a RectTransform's vertical centre by half its height; for a height of
 * 200, y becomes basePosition.y - 100.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class FollowBottomEdge : MonoBehaviour
{
	[SerializeField]
	private Vector3 basePosition;

	public void Follow(RectTransform rectTrans)
	{
		// Assigning to a Vector2 drops basePosition.z, so localPosition always ends with z = 0.
		Vector2 position = basePosition;
		position.y -= rectTrans.rect.height / 2f;
		transform.localPosition = position;
	}
}
