/*
 * Shows its object only while user data lacks the full-version feature, checking on wake and after
 * each save while enabled.
 */
using UnityEngine;

public class TrialModeBannerVisibility : MonoBehaviour
{
	private void Awake()
	{
		UpdateVisibility();
	}

	private void OnEnable()
	{
		Userdata.OnUserdataSaved += UpdateVisibility;
	}

	private void OnDisable()
	{
		Userdata.OnUserdataSaved -= UpdateVisibility;
	}

	private void UpdateVisibility()
	{
		gameObject.SetActive(!Userdata.HasFeature(AppFeatures.FullVersion));
	}
}
