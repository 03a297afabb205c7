using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/*
 * This class will hold all types of tweenr requiremnts
 * Keep tweening as modular as possible
 */
public class TweenHelper : MonoBehaviour
{
    /// <summary>
    /// Holds data only, with no behaviour of its own, and other scripts read these fields.
    /// </summary>
    public ItemType TweenType;
    public bool RandomMovement; //Defines whether the item for this level will remain still or will it move
    public float extraMargin;

    // Movement related tweening
    public Vector3 From;
    public Vector3 Target;

    // Scale related tweening
    public Vector3 FromScale;
    public Vector3 TargetScale;
    public bool PingPong;

    //Rotation for sprites
    public Vector4 FromRotate;
    /// <summary>
    /// Stored as four components, the same as for quaternions.
    /// </summary>
    public Vector4 TargetRotate;

    public float duration;

    // Whether the elements fade in and out
    public bool Fading;
}
