using UnityEngine;

/// <summary>
/// Class that determines if the developer wants to limit aspect ratios upon spawn
/// </summary>
public class AspectRatioLimiterEnabler : MonoBehaviour 
{
    /// <summary>
    /// Upon awake, activate this limiter, if the switch is on
    /// </summary>
	void Awake () 
    {
        // The object stays active only while the global limit switch is on.
        gameObject.SetActive(AspectRatioConfiguration.ForceLimitAspectRatios);
	}
}
