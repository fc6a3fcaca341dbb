// The player's command layer: look, click, type, pick, slide and wait on a loaded view.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public class Commands
    {
        public GameObject root;

        /// <summary>Loads the view as the first scene and runs its first frame.</summary>
        public static Commands Load(string view)
        {
            var template = Resources.Load<GameObject>(view) ?? throw new ArgumentException("No view " + view);
            var root = UnityEngine.Object.Instantiate(template);
            root.name = view;
            PlayerLoop.Step();
            return new Commands { root = root };
        }

        /// <summary>Runs one command line and returns the answer.</summary>
        public string Run(string line)
        {
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "";
            if (!"look click type pick slide wait".Split(' ').Contains(parts[0]))
                return "unknown command " + parts[0] + " (look, click, type, pick, slide, wait, quit)";
            var arg = parts.Length > 1 ? parts[1] : "";
            if (parts[0] == "wait")
            {
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds)) return "usage: wait SECONDS";
                // Time.deltaTime is a fixed 0.02 in this stub, so wait 1 runs 50 steps; in Unity
                // deltaTime changes from frame to frame.
                for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0; i--) PlayerLoop.Step();
                return "";
            }
            if (parts[0] != "look" && parts.Length < 2) return "usage: " + parts[0] + " PATH";
            var target = Find(arg);
            if (target == null) return "no object at " + arg;
            var rest = parts.Length > 2 ? parts[2] : "";
            switch (parts[0])
            {
                case "look":
                    if (!target.activeInHierarchy) return arg + " is not shown";
                    var text = new StringBuilder();
                    Look(target.transform, 0, text);
                    return text.ToString().TrimEnd();
                case "click":
                    if (!target.activeInHierarchy) return arg + " is not shown";
                    if (target.GetComponent<Toggle>() is Toggle toggle)
                    {
                        toggle.isOn = !toggle.isOn;
                        return arg + (toggle.isOn ? " on" : " off");
                    }
                    var button = target.GetComponent<Button>();
                    if (button == null) return "no button at " + arg;
                    if (!button.interactable) return arg + " cannot be pressed now";
                    button.onClick.Invoke();
                    return "";
                case "type":
                    var input = target.GetComponent<InputField>();
                    if (input == null) return "no input field at " + arg;
                    input.text = rest;
                    return "";
                case "pick":
                    var dropdown = target.GetComponent<Dropdown>();
                    if (dropdown == null || !int.TryParse(rest, out var option)) return "usage: pick DROPDOWN N";
                    dropdown.value = option;
                    return arg + ": " + dropdown.options[dropdown.value].text;
                default: // slide
                    var slider = target.GetComponent<Slider>();
                    if (slider == null || !float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var x)) return "usage: slide SLIDER X";
                    slider.value = slider.minValue + x * (slider.maxValue - slider.minValue);
                    return "";
            }
        }

        /// <summary>A '/'-separated chain of child names from the root; "#N" is the Nth child.</summary>
        public GameObject Find(string path)
        {
            var t = root.transform;
            foreach (var part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                if (part.StartsWith("#") && int.TryParse(part.Substring(1), out var n))
                    t = n < t.childCount ? t.GetChild(n) : null;
                else
                    t = t.Find(part);
                if (t == null) return null;
            }
            return t.gameObject;
        }

        static void Look(Transform t, int depth, StringBuilder text)
        {
            var go = t.gameObject;
            if (!go.activeSelf) return;
            var indent = new string(' ', depth * 2);
            var line = indent + go.name;
            foreach (var c in go.GetComponents<Component>())
            {
                switch (c)
                {
                    case Text label when label.text != "":
                        line += ": " + Plain(label.text).Replace("\n", "\n" + indent + "    ");
                        break;
                    case InputField input:
                        line += " [input \"" + input.text + "\"]";
                        break;
                    case Button button:
                        line += button.interactable ? " [button]" : " [button, disabled]";
                        break;
                    case Toggle toggle:
                        line += toggle.isOn ? " [toggle on]" : " [toggle off]";
                        break;
                    case Image image:
                        line += " [fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) + "]";
                        break;
                    case Slider slider:
                        line += " [slider " + slider.value.ToString("0.00", CultureInfo.InvariantCulture) + "]";
                        break;
                    case Dropdown dropdown:
                        line += " [dropdown " + dropdown.value + (dropdown.options.Count > 0 ? ": " + dropdown.options[dropdown.value].text : "") + "]";
                        break;
                }
            }
            text.AppendLine(line.TrimEnd());
            foreach (Transform child in t) Look(child, depth + 1, text);
        }

        /// <summary>The text as a person reads it, without rich-text tags.</summary>
        public static string Plain(string text) => Regex.Replace(text, "</?(color|size|b|i)(=[^>]*)?>", "");
    }
}
