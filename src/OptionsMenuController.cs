/*
 * Binds the options panel controls to the active user profile. The controls are filled from the
 * profile when the panel is enabled, each change handler writes straight back to it, and the
 * profile is saved when the panel is disabled. Volume sliders use a 0–100 scale that is stored as
 * 0–1. Switching the microphone mode swaps two stored sound delays and locks the instruments
 * slider, and the delay shown is snapped down to a multiple of 10 ms. Language changes reload the
 * flag sprites and re-render the localized labels, including the license section held in
 * fullGameInfo.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenuController : MonoBehaviour
{
    [Header("Language")]
    [SerializeField]
    Button LanguageImage;
    [SerializeField]
    TextMeshProUGUI languageName;

    [Header("Microphone")]
    [SerializeField]
    Toggle MicrophoneToggle;
    [SerializeField]
    TextMeshProUGUI microphoneStateText;

    [Space]
    [SerializeField]
    Slider MicrophoneSensitivitySlider;
    [SerializeField]
    TextMeshProUGUI microphoneSensitivityValue;

    [Space]
    [SerializeField]
    TMP_Dropdown microphoneDropdown;

    [Header("Gameplay")]
    [SerializeField]
    Slider DelaySlider;
    [SerializeField]
    TextMeshProUGUI delayValue;

    [Space]
    [SerializeField]
    Slider DifficultySlider;
    [SerializeField]
    TextMeshProUGUI difficultyValue;
    
    [Header("Graphical")]
    [SerializeField]
    Toggle fullscreenToggle;
    
    [Header("Volumes")]
    [SerializeField]
    Slider MasterVolumeSlider;

    [SerializeField]
    Slider MetronomeSlider;
    [SerializeField]
    Slider InstrumentsSlider;
    [SerializeField]
    Slider BackingTrackSlider;
    [SerializeField]
    Slider AmbienceSlider;
    [SerializeField]
    Slider RhythmiacsSlider;

    [Header("Warnings")]
    [SerializeField]
    GameObject RhythmiacsWarningVolume;
    [SerializeField]
    GameObject MetronomeWarningVolume;

    [Header("Other")]
    [SerializeField]
    Toggle RestsHaveVoicesToggle;
    [SerializeField]
    TextMeshProUGUI VersionText;
    
    [SerializeField]
    List<GameObject> ObjectsToEnableWhenUsingMic;

    [Space]
    [SerializeField]
    OptionsFullGameInfo fullGameInfo;

    [Space]
    [SerializeField]
    List<GameObject> objectsToDisableOnMobile;

    /// <summary>
    /// Lower bound, on the 0–100 slider scale, for the metronome and rhythmiacs volumes. At this
    /// value their warnings appear.
    /// </summary>
    const float MinimumVolumeValue = 20f;

    void Awake()
    {
        Language.OnLanguageChanged += changeLanguage;
    }

    void OnDestroy()
    {
        Language.OnLanguageChanged -= changeLanguage;
    }

    void Start()
    {
        fullscreenToggle.onValueChanged.AddListener((isOn) => { SetFullScreen(isOn); });
    }

    void OnEnable()
    {
        // fullGameInfo receives this component for running coroutines. changeLanguage then
        // re-renders all localized text, including the license section.
        setupFromUserProfile();
        setDifficulty(UserProfile.Active.Difficulty);
        fullGameInfo.Setup(this);		
        changeLanguage();
    }

    void OnDisable()
    {
        // Changes made while the panel was open are saved whenever it is hidden or destroyed.
        UserProfile.Active.Save();
    }

    void setupFromUserProfile()
    {
        MasterVolumeSlider.value = Mathf.Round(UserProfile.Active.MasterVolume * 100);
        MetronomeSlider.value = Mathf.Round(UserProfile.Active.MetronomeVolume * 100);
        BackingTrackSlider.value = Mathf.Round(UserProfile.Active.BackingTrackVolume * 100);
        AmbienceSlider.value = Mathf.Round(UserProfile.Active.AmbienceVolume * 100);
        RhythmiacsSlider.value = Mathf.Round(UserProfile.Active.RhythmiacsVolume * 100);

        // With the microphone on, the stored instruments volume is not shown; OnMicrophoneClick
        // zeroes and locks that slider instead.
        if (!UserProfile.Active.UseMicrophone)
        {
            InstrumentsSlider.value = Mathf.Round(UserProfile.Active.InstrumentsVolume * 100);
        }

        // The profile stores the delay in seconds and shows it in milliseconds, snapped down to a
        // multiple of 10. Example: 0.1234 s becomes 123.4, then 120 ms.
        int delay = roundAndShowDelayText(UserProfile.Active.SoundDelay * 1000f);
        DelaySlider.value = delay;

        RestsHaveVoicesToggle.isOn = UserProfile.Active.RestsHaveVoices;

        MicrophoneToggle.isOn = UserProfile.Active.UseMicrophone;

        MicrophoneSensitivitySlider.value = Mathf.Round(UserProfile.Active.MicrophoneSensitivity * 100);
        microphoneSensitivityValue.text = MicrophoneSensitivitySlider.value.ToString();

        UpdateMicrophoneDropdown();

        setActiveMicrophoneItems(UserProfile.Active.UseMicrophone);

        DifficultySlider.value = (int)UserProfile.Active.Difficulty;

        fullscreenToggle.isOn = Screen.fullScreen;
    }

    void changeLanguage()
    {
        var newLanguage = Language.CurrentZone;
        string flagName = newLanguage.ToZoneName();
        // Flag sprites are loaded from Resources by zone name, with Up and Down suffixes for the
        // normal and pressed looks. The new SpriteState sets only the pressed sprite and leaves
        // the other states empty.
        Sprite newFlagUp = Resources.Load<Sprite>("Main Menu/Flags/" + flagName + " Up");
        Sprite newFlagDown = Resources.Load<Sprite>("Main Menu/Flags/" + flagName + " Down");

        SpriteState spriteState = new SpriteState()
        {
            pressedSprite = newFlagDown
        };
        LanguageImage.GetComponent<Button>().spriteState = spriteState;
        LanguageImage.GetComponent<Image>().sprite = newFlagUp;
        languageName.text = newLanguage.ToNativeName();

        updateMicrophoneLanguage();
        fullGameInfo.UpdateData();
        setDifficultyText();
        roundAndShowDelayText(UserProfile.Active.SoundDelay * 1000f);

        VersionText.text = "";
        VersionText.text = Version.AsString;
    }

    int lastWindowedWidth;
    int lastWindowedHeight;
    void SetFullScreen(bool isOn)
    {
        int width;
        int height;

        if (isOn == true)
        {
            lastWindowedWidth = Screen.width;
            lastWindowedHeight = Screen.height;

            // Uses the last entry of Screen.resolutions as the fullscreen size. The windowed size
            // is remembered so that leaving fullscreen can restore it.
            var resolutions = Screen.resolutions;
            var maximumResolution = resolutions[resolutions.Length - 1];
            (width, height) = (maximumResolution.width, maximumResolution.height);
        }
        else
        {
            // Before the first switch to fullscreen, both fields are 0, so the current screen size
            // is kept.
            width = lastWindowedWidth > 0 ? lastWindowedWidth : Screen.width;
            height = lastWindowedHeight > 0 ? lastWindowedHeight : Screen.height;
        }

        Screen.SetResolution(width, height, isOn);
    }

    public void OnMicrophoneClick(bool isOn)
    {
        // The profile keeps one delay per microphone mode. When the mode actually changes,
        // SoundDelay and SoundDelay2 trade places, so the delay for the new mode becomes active.
        // Passing the current state swaps nothing.
        if (UserProfile.Active.UseMicrophone != isOn)
        {
            float aux = UserProfile.Active.SoundDelay;
            UserProfile.Active.SoundDelay = UserProfile.Active.SoundDelay2;
            UserProfile.Active.SoundDelay2 = aux;
        }
        UserProfile.Active.UseMicrophone = isOn;

        if (isOn == true)
        {
            // With the microphone on, the slider shows 0 and is locked. OnChangeInstrumentsVolume
            // ignores values in this mode, so the stored instruments volume survives and is shown
            // again when the microphone is turned off.
            InstrumentsSlider.value = 0;
            InstrumentsSlider.interactable = false;
            microphoneStateText.color = new Color32(45, 159, 32, 255);
        }
        else
        {
            InstrumentsSlider.value = Mathf.Round(UserProfile.Active.InstrumentsVolume * 100);
            InstrumentsSlider.interactable = true;
            microphoneStateText.color = new Color32(212, 0, 0, 255);
        }

        updateMicrophoneLanguage();
        setActiveMicrophoneItems(UserProfile.Active.UseMicrophone);
        int delay = roundAndShowDelayText(UserProfile.Active.SoundDelay * 1000f);

        DelaySlider.value = delay;
    }

    void setActiveMicrophoneItems(bool isActive)
    {
        foreach (var v in ObjectsToEnableWhenUsingMic)
        {
            v.SetActive(isActive);
        }
    }

    void updateMicrophoneLanguage()
    {
        microphoneStateText.text = UserProfile.Active.UseMicrophone ? Language.Get("toggle-on") : Language.Get("toggle-off");
    }

    public void OnResetButtonClick()
    {
        ConfirmationDialog.Create(Language.Get("defaults-confirmation"), () =>
        {
            UserProfile.Active.SetDefaultOptions();
            setupFromUserProfile();
        });
    }

    LanguageChooserDialog languagesMenu;
    public void OnLanguageClick()
    {
        if (languagesMenu == null)
        {
            languagesMenu = LanguageChooserDialog.Create(null);
        }
        languagesMenu.gameObject.SetActive(true);
    }

    public void OnChangeMasterVolume(float value)
    {
        UserProfile.Active.MasterVolume = (value / 100.0f);
    }


    /// <summary>
    /// Values below the minimum are pushed back up, and the slider is moved to match. Example: 5
    /// becomes 20, is stored as 0.2, and the warning shows because 20 is at the minimum.
    /// </summary>
    public void OnChangeMetronomeVolume(float value)
    {
        float fixedValue = Mathf.Clamp(value, MinimumVolumeValue, 100);
        MetronomeSlider.value = fixedValue;

        UserProfile.Active.MetronomeVolume = (fixedValue / 100.0f);

        AnimateWarning(MetronomeWarningVolume.GetComponent<RectTransform>(), fixedValue <= MinimumVolumeValue);
    }

    public void OnChangeRhythmiacsVolume(float value)
    {
        float fixedValue = Mathf.Clamp(value, MinimumVolumeValue, 100);
        RhythmiacsSlider.value = fixedValue;

        UserProfile.Active.RhythmiacsVolume = (fixedValue / 100.0f);

        AnimateWarning(RhythmiacsWarningVolume.GetComponent<RectTransform>(), fixedValue <= MinimumVolumeValue);
    }

     public void OnChangeInstrumentsVolume(float value)
     {
         if (UserProfile.Active.UseMicrophone == false)
         {
           UserProfile.Active.InstrumentsVolume = (value / 100.0f);
         }
     }

     public void OnChangeBackingTrackVolume(float value)
     {
               UserProfile.Active.BackingTrackVolume = (value / 100.0f);
     }

     public void OnChangeAmbienceVolume(float value)
     {
               UserProfile.Active.AmbienceVolume = (value / 100.0f);
     }

     public void OnRestsHaveVoicesToggleClick(bool value)
     {
           UserProfile.Active.RestsHaveVoices = value;
     }

     /// <summary>
     /// Rounds to a whole percent before storing. Example: 37.6 is saved as 0.38 and shown as 38.
     /// </summary>
     public void OnChangeMicrophoneSensitivity(float value)
     {
           value = (float)Math.Round(value, 0);
           UserProfile.Active.MicrophoneSensitivity = (value / 100.0f);
           microphoneSensitivityValue.text = value.ToString();
     }

     public void OnChangeDelay(float value)
     {
           // The slider is written back with the snapped value, so it can only rest on multiples
           // of 10 ms. The profile stores the value in seconds.
           int fixedDelay = roundAndShowDelayText(value);

           UserProfile.Active.SoundDelay = fixedDelay / 1000f;

           DelaySlider.value = fixedDelay;

     }
     
     /// <summary>
     /// Integer truncation rounds toward zero: 237.9 gives 230, and -15 gives -10. The label uses
     /// the localized millisecond suffix.
     /// </summary>
     public int roundAndShowDelayText(float value)
     {		
           int fixedDelay = ((int)(value/ 10) ) * 10; //limita no multiplo de 10 menor

           delayValue.text = fixedDelay + " "+ Language.Get("milliseconds-shorthand");
           return fixedDelay;
      }

     public void OnChangeDifficulty(float value)
     {
         // The slider value is truncated to int and cast to Difficulty, so slider steps map to
         // enum members by their numeric values.
         setDifficulty((Difficulty)(int)value);
     }
     
     void setDifficulty(Difficulty difficulty)
     {
         UserProfile.Active.Difficulty = difficulty;
         setDifficultyText();
     }
     
     void setDifficultyText()
     {
         // The localization key is built from the enum member's name, so each Difficulty member
         // needs a matching key.
         difficultyValue.text = Language.Get("difficulty-" + UserProfile.Active.Difficulty);
     }

     void UpdateMicrophoneDropdown()
     {
         // Option 0 is the default device, and each entry of Microphone.devices follows at its
         // index plus one. The saved device is selected without firing the change handler. If the
         // saved device is not in the list, option 0 is shown; if names are duplicated, the last
         // match wins.
         microphoneDropdown.ClearOptions();
         microphoneDropdown.options.Add(new TMP_Dropdown.OptionData(Language.Get("default-device")));

         var devices = Microphone.devices;
         int optionIndex = 1;
         int devicePosition = 0;
         foreach(var device in devices)
         {
             microphoneDropdown.options.Add(new TMP_Dropdown.OptionData(device));
             if(UserProfile.Active.SelectedMicrophone == device)
             {
                 devicePosition = optionIndex;
             }
             optionIndex++;
         }
         microphoneDropdown.SetValueWithoutNotify(devicePosition);
         microphoneDropdown.RefreshShownValue();
     }

     public void OnMicrophoneDropdownValueChange(int value)
     {
         if (IsMicrophoneChangeAllowed())
         {
             // Maps back with the same offset: option 0 stores null for the default device, and
             // option n stores Microphone.devices[n - 1].
             UserProfile.Active.SelectedMicrophone = value == 0 ? null : Microphone.devices[value - 1];
         }
     }

     /// <summary>
     /// Returns true, so every dropdown change is stored.
     /// </summary>
     private bool IsMicrophoneChangeAllowed()
     {
         return true;
     }

     public void OnUnlockButtonClick()
     {
         fullGameInfo.OnBeginUnlock();
     }

     public void OnRefreshLicenseButtonClick()
     {
         fullGameInfo.OnBeginRefreshingLicense();
     }

     public void AnimateWarning(RectTransform objectTransform, bool shouldEnabled)
     {
         // Killing running tweens first stops a pending hide from deactivating a warning that is
         // being shown again.
         objectTransform.DOKill();
         if (shouldEnabled)
         {
             objectTransform.gameObject.SetActive(true);
             objectTransform.DOScaleY(1, 0.2f).SetEase(Ease.OutBack);
         }
         else
         {
             objectTransform.DOScaleY(0, 0.1f).SetEase(Ease.OutQuad).OnComplete(() => objectTransform.gameObject.SetActive(false));
         }
     }
}
