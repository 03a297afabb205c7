using UnityEngine;

/// <summary>
/// Helper class that checks for all the keys you can press to skip
/// </summary>
public class SkipKeyBindings
{
    private KeyCode[] keys;

    /// <summary>
    /// Passing null selects the default set of Enter, keypad Enter, Space, left mouse button and
    /// Escape.
    /// </summary>
    public SkipKeyBindings(KeyCode[] keyCodes = null)
    {
        // Valid keys to press when skipping scenes. Enter, Space, left mouse button and Escape by default.
        if(keyCodes == null)
            keyCodes = new KeyCode[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space, KeyCode.Mouse0, KeyCode.Escape };

        this.keys = keyCodes;
    }
    /// <summary>
    /// Returns true if any of the keys we've gotten this frame are in fact, any of the presets
    /// </summary>
    public bool CheckKeys()
    {
        foreach (KeyCode key in this.keys)
        {
            // Only presses made on this frame count, so a held key does not trigger again.
            if (Input.GetKeyDown(key))
            {
                return true;
            }
        }

        return HasTouched();
    }

    private bool HasTouched()
    {
        for (int i = 0, l = Input.touchCount; i < l; i++)
        {
            // Only touches that start this frame count, which matches the GetKeyDown behaviour.
            if (Input.GetTouch(i).phase == TouchPhase.Began)
            {
                return true;
            }
        }
        return false;
    }
}
