// Stand-in for Unity's audio: clips, sources, listener and settings. (To be completed.)
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
    }
}
