// Stand-in for the engine's UI components (UnityEngine.UI): plain holders of what the scripts set
// and read. The host wires buttons, toggles and sliders to the scripts as a scene's events would.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Button : Component
    {
        public bool interactable = true;
    }

    public class Toggle : Component
    {
        public bool isOn = true;
    }

    public class Slider : Component
    {
        public float value;
    }
}
