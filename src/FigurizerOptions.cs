/*
 * Settings read by FigureCreator when laying out, scaling and dressing figures.
 */
using UnityEngine;

public class FigurizerOptions
{
	public Transform parent;
	public Vector3 initialPosition;

	public bool stretchable;
	/// <summary>
	/// When true, the last event's length is included in the span that maxSize rescales.
	/// </summary>
	public bool wasteLastEventSize;
	/// <summary>
	/// Zero or less turns rescaling off. Otherwise the row's span becomes maxSize times
	/// noteDistanceMultiplier.
	/// </summary>
	public float maxSize;
	/// <summary>
	/// Used as each figure's local x scale.
	/// </summary>
	public float scale;
	/// <summary>
	/// Root applied to event lengths when stretchable is set; a value of 1 keeps spacing linear.
	/// </summary>
	public float distancePowerValue;
	public float noteDistanceMultiplier;

	public INoteSkinner noteSkinner;
	public IRestSkinner restSkinner;
	public IUnionSkinner unionSkinner;

	public bool repositionRests;
	public bool useAnimatedNotes;
	public bool useDustEffect;
	public bool useFireEffect;
	public bool useShadow;
	public bool useTrail;
	public bool useRunningAnimation;
	public bool centerFigurePositions;

	/// <summary>
	/// Defaults use a stretchable layout, no width limit, and animated notes with every effect off.
	/// </summary>
	public static FigurizerOptions GetDefaultOptions() {
		return new FigurizerOptions {
			parent = null,
			initialPosition = Vector3.zero,
			stretchable = true,
			wasteLastEventSize = false,
			maxSize = 0,
			scale = 25,
			distancePowerValue = 1.5f,
			noteDistanceMultiplier = 10,
			noteSkinner = new LargeNoteSkinner(),
			restSkinner = new LargeRestSkinner(),
			unionSkinner = new LargeUnionSkinner(),
			repositionRests = false,
			useAnimatedNotes = true,
			useDustEffect = false,
			useFireEffect = false,
			useShadow = false,
			useTrail = false,
			useRunningAnimation = false,
			centerFigurePositions = false
		};
	}
}
