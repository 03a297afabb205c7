using UnityEngine;
using UnityEngine.UI;

// Used to save data from sensitivity testing, basically all info to test an algorithm against some samples
public class SpectrogramAnalysisData
{
    public Color[] SpectrogramCanvasPixels;
    public Texture2D SpectrogramCanvasTexture;
    public float[][] SpectrumHistory;
    public bool[] BeatHistory;
    public float[] AverageSilenceHistory;
}

/// <summary>
/// Responds to clicks on the spectrogram image.
/// </summary>
public class SpectrogramImageBeatManager : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
{
    [SerializeField]
    private GraphicRaycaster raycaster = null;
    [SerializeField]
    private MicrophoneSimulator simulator = null;


    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
    }
}
