/*
 * Defines beat analyzers: Init takes the sample rates and spectrum size, and AnalyzeSpectrum then
 * returns true for frames with a beat. The band indices are set at runtime, so they are not
 * serialized.
 */
using UnityEngine;

public abstract class SpectrogramAnalyzer : MonoBehaviour
{
    [System.NonSerialized]
    public int startAnalysisIndex;
    [System.NonSerialized]
    public int endAnalysisIndex;
    
    public abstract void Init(int outputSampleRate, int inputSampleRate, int spectrumSize);
    public abstract bool AnalyzeSpectrum(float[] spectrum, float deltaTime);
    public abstract void SetSensitivity(float sensitivity);

    public virtual void Finish() {}
}
