using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Single class that handles the management of the music the theme should play and which level
/// </summary>
public class ThemeAudioSource : MonoBehaviour
{
    /// <summary>
    /// Using best coding practices and DRY instead Singleton. Instance is the instace of theme audio source
    /// </summary>
    public static ThemeAudioSource Instance;

    // Default volume for this thing's music
    [SerializeField]
    private float defaultVolume = 0.7f;

    [SerializeField]
    private float volumeInStoryScene = 0.5f;

    // Our inner reference of the audioSource itself
    AudioSource audioSource;

    /// <summary>
    /// The music begins immediately upon awake
    /// </summary>
    void Awake()
    {
        // If duplicates, remove them instantly
        if (ThemeAudioSource.Instance != null)
        {
            // Destroy the gameobject, not the script, because the whole thing will collapse
            Destroy(this.gameObject);
            // The existing instance keeps playing, so the music carries on across scene loads
            // without restarting.
            return;
        }

        // Else create the singleton and get a reference of the audiosource itself
        Instance = this;
        this.audioSource = GetComponent<AudioSource>();
        this.audioSource.volume = defaultVolume;
        audioSource.Play();

        // Persists across scenes, and onSceneLoaded decides when it should go away.
        DontDestroyOnLoad(gameObject);

        SceneManager.sceneLoaded += this.onSceneLoaded;
    }

    private void OnDestroy()
    {
        if (ThemeAudioSource.Instance == this)
        {
            ThemeAudioSource.Instance = null;
            // Only the active instance unsubscribes, since duplicates never subscribed at all.
            SceneManager.sceneLoaded -= this.onSceneLoaded;
        }
    }

    private void onSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (ThemeAudioSource.Instance != this)
        {
            return;
        }

        // Menu scenes keep the music at its default level, Story lowers it, and any other scene
        // destroys the player.
        switch (scene.name)
        {
            case "Main Menu":
            case "Level Selection":
                // Stops earlier fades of the source first, so two volume fades never fight each
                // other.
                audioSource.StopFade();
                this.animateVolumeTo(this.defaultVolume, 1f);
                break;
            case "Story":
                audioSource.StopFade();
                this.animateVolumeTo(volumeInStoryScene, 1f);
                break;
            default:
                Destroy(gameObject);
                break;
        }
    }

    public void FadeIn()
    {
        this.audioSource.StopFade();
        this.audioSource.FadeTo(defaultVolume, 0.5f);
    }

    public void FadeOut(float toPercentage = 0f)
    {
        this.audioSource.StopFade();
        // The value passed in is used directly as the target volume, so 0 means silence and 1
        // means full volume.
        this.audioSource.FadeTo(toPercentage, 0.5f);
    }

    private void animateVolumeTo(float volume, float duration = 1f)
    {
        // No tween is started when the volume already matches the target.
        if (this.audioSource.volume != volume)
        {
            this.audioSource.DOFade(volume, duration).SetEase(Ease.OutQuad);
        }
    }
}
