/*
 * A rest figure whose one sprite a rest skinner loads by its event's length type.
 */
using UnityEngine;

/// <summary>
/// A drawn rest.
/// </summary>
public class RestObject : LastingEventObject
{
	public SpriteRenderer Body;

	public Transform BodyTransform => Body.transform;

	/// <summary>
	/// Call only after Event is set, since its length type is read here.
	/// </summary>
	public void Skin(IRestSkinner skinner)
	{
		skinner.LoadRest(Body, Event.Length.Type);
	}
}
