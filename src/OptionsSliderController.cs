/*
 * Copies a slider's value into a text label, using the float's default string form.
 */
using TMPro;
using UnityEngine;

public class OptionsSliderController : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI textValue;

    public void OnChangeSliderValue(float value)
    {
        textValue.text = value.ToString();
    }
}
