/*
 * Keeps characters the platform forbids in file names out of a legacy InputField or a TextMeshPro
 * input field on the same object, and briefly pops a warning object when one is typed. Awake
 * subscribes Validate to each field that is present and OnDestroy unsubscribes it. Validate and
 * the coroutine share one handle, so only one warning timer runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/*
 * Script that is meant to validate UI field to not allow invalid filename characters in them.
 */
public class InputFieldFilenameValidator : MonoBehaviour
{
    public float WarningRemoveDelay = 2;
    public GameObject ShowOnInvalid; // Object to pop on invalid characters
    
    private readonly HashSet<char> invalidChars = new HashSet<char>(Path.GetInvalidFileNameChars());
    private Coroutine warningCoroutine = null;
    private WaitForSeconds delay;

    private void Awake()
    {
        // The wait is built once here, so later edits to WarningRemoveDelay have no effect.
        this.delay = new WaitForSeconds(this.WarningRemoveDelay);
        var field = this.GetComponent<InputField>();
        if (field != null)
        {
            field.onValidateInput += this.Validate;
        }

        var tmpField = this.GetComponent<TMP_InputField>();
        if (tmpField != null)
        {
            tmpField.onValidateInput += this.Validate;
        }
    }

    private void OnDestroy()
    {
        var field = this.GetComponent<InputField>();
        if (field != null)
        {
            field.onValidateInput -= this.Validate;
        }

        var tmpField = this.GetComponent<TMP_InputField>();
        if (tmpField != null)
        {
            tmpField.onValidateInput -= this.Validate;
        }
    }

    private char Validate(string text, int charIndex, char ch)
    {
        if (ch != '\0' && this.invalidChars.Contains(ch))
        {
            if (this.ShowOnInvalid != null)
            {
                if (this.warningCoroutine != null)
                {
                    // Restarting resets the timer: with a 2 s delay, bad keys at 0 s and 1 s hide
                    // the warning at about 3 s.
                    this.StopCoroutine(this.warningCoroutine);
                }
                
                this.warningCoroutine = this.StartCoroutine(this.ShowObjectAndWait());
            }
            // Returning '\0' tells the field to drop the character.
            return '\0';
        }
        return ch;
    }

    IEnumerator ShowObjectAndWait()
    {
        PopInGameObject.Pop(this.ShowOnInvalid, 0.15f);
        yield return this.delay;
        PopInGameObject.UnPop(this.ShowOnInvalid, 0.15f, true);
        this.warningCoroutine = null;
    }
}
