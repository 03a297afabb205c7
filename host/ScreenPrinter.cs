// The host's `screen` command: the loaded scenes' active objects as an indented tree, with what a
// player would see on each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    public static class ScreenPrinter
    {
        public static List<string> Lines()
        {
            var lines = new List<string> { "scene: " + SceneManager.GetActiveScene().name };
            foreach (var root in Player.RootObjects) Add(root.transform, 0, lines);
            return lines;
        }

        static void Add(Transform t, int depth, List<string> lines)
        {
            if (!t.gameObject.activeInHierarchy) return;
            var seen = Seen(t.gameObject);
            lines.Add(new string(' ', depth * 2) + t.name + (seen.Count > 0 ? "  " + string.Join(" ", seen) : ""));
            foreach (Transform child in t) Add(child, depth + 1, lines);
        }

        static string Quote(string text) => "\"" + (text ?? "").Replace("\n", "\\n") + "\"";

        /// <summary>Text, toggle state, slider value, sprite (and its scale), camera size, animation, interactable and dialog of an object.</summary>
        static List<string> Seen(GameObject go)
        {
            var seen = new List<string>();
            foreach (var c in go.GetComponents<Component>())
            {
                if (c is Behaviour b && !b.enabled) continue;
                switch (c)
                {
                    case TMP_InputField input: seen.Add("input " + Quote(input.text)); break;
                    case InputField input: seen.Add("input " + Quote(input.text)); break;
                    case TMP_Text text when !string.IsNullOrEmpty(text.text): seen.Add(Quote(text.text)); break;
                    case Text text when !string.IsNullOrEmpty(text.text): seen.Add(Quote(text.text)); break;
                    case Toggle toggle: seen.Add(toggle.isOn ? "[on]" : "[off]"); break;
                    case Slider slider: seen.Add("[value " + slider.value.ToString(CultureInfo.InvariantCulture) + "]"); break;
                    case Image image when image.sprite != null: seen.Add("[sprite " + image.sprite.name + "]"); break;
                    case SpriteRenderer sprite when sprite.sprite != null:
                        seen.Add("[sprite " + sprite.sprite.name + "]");
                        // A sprite stretched to fit the screen (the black border): its size.
                        if (sprite.transform.localScale != Vector3.one) seen.Add(FormattableString.Invariant($"[scale {sprite.transform.localScale.x:0.##} {sprite.transform.localScale.y:0.##}]"));
                        break;
                    // How far the camera sees (its orthographic size), and the animation that an animator plays.
                    case Camera camera: seen.Add(FormattableString.Invariant($"[size {camera.orthographicSize:0.##}]")); break;
                    case Animator animator: seen.Add("[playing " + animator.CurrentStateName + "]"); break;
                    // A textured piece of the world (a puzzle tile): where it stands.
                    case MeshRenderer mesh: seen.Add(FormattableString.Invariant($"[at {mesh.transform.position.x:0.##} {mesh.transform.position.y:0.##}]")); break;
                }
                if (c is Selectable s && !s.IsInteractable()) seen.Add("[not interactable]");
                if (IsDialog(c.GetType())) seen.Add("[dialog " + c.GetType().Name + "]");
            }
            return seen;
        }

        static bool IsDialog(System.Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.Name == "Dialog") return true;
            return false;
        }
    }
}
