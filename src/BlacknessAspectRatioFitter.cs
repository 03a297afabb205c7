using UnityEngine;

/// <summary>
/// Processes the aspect ratio of the screen and shows a black border for everything outside the bounds aspect ratio
/// </summary>
public class BlacknessAspectRatioFitter : AspectRatioFitterBase
{
    /// <summary>
    /// Base size that gets stretched along one axis to cover the screen.
    /// </summary>
    [SerializeField]
    private Vector2 referenceResolution = new Vector2(1920, 1080);

    [SerializeField]
    private float maxAspectRatio = AspectRatioConfiguration.ForcedMaxAspectRatio;

    [SerializeField]
    private float minAspectRatio = AspectRatioConfiguration.ForcedMinAspectRatio;

    protected override void Setup()
    {
    }

    protected override void ProcessAspectRatio(float aspectRatio)
    {
        // Ratios outside the configured range are clamped, so the border size stops growing beyond
        // those limits.
        aspectRatio = Mathf.Clamp(aspectRatio, minAspectRatio, maxAspectRatio);

        // Example: a 21:9 screen, about 2.33, divided by 16:9, about 1.78, gives 1.31.
        float screenMultiplier = aspectRatio / (referenceResolution.x / referenceResolution.y);

        Vector2 newScale = referenceResolution;
        // Wider screens widen the x axis, and narrower screens grow the y axis by the inverse
        // factor.
        if (screenMultiplier > 1)
        {
            newScale.x *= screenMultiplier;
        }
        else
        {
            newScale.y /= screenMultiplier;
        }

        transform.localScale = newScale;
    }
}
