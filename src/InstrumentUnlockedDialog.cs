/*
 * Shows an unlock notice for a named instrument, loading its sprite and localized texts from that
 * name. Create builds the dialog and then calls Setup, which also subscribes PlaySound to
 * OnConfirm. Cancel acts as Confirm, so the instrument's sound plays on either.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InstrumentUnlockedDialog : Dialog
{
    public Image InstrumentImage;

    public TextMeshProUGUI TextLarge;
    public TextMeshProUGUI TextSmall;

    private string instrument;

    public static InstrumentUnlockedDialog Create(string instrument, System.Action onConfirm = null)
    {
        var dialog = Dialog.Create("Dialogs/Instrument Unlocked Dialog", onConfirm) as InstrumentUnlockedDialog;
        dialog.Setup(instrument);
        return dialog;
    }

    private void Setup(string instrument)
    {
        this.instrument = instrument;

        var sprite = Resources.Load<Sprite>("Instruments/Sprites/" + instrument + " Up");
        InstrumentImage.sprite = sprite;

        TextLarge.text = Language.Get("unlock-instrument-title");
        // Example: for "Drum", the text is the localized "instrument-Drum" in yellow, then a
        // newline, then the localized unlock text.
        TextSmall.text = string.Format("<color=#FC0>{0}</color>\n{1}", Language.Get("instrument-" + instrument), Language.Get("unlock-instrument-text"));

        OnConfirm += PlaySound;
    }

    private void PlaySound()
    {
        SoundsPlayer.PlaySound(Resources.Load<AudioClip>("Instruments/Sounds/" + instrument));
    }

    public override void Cancel()
    {
        Confirm();
    }
}
