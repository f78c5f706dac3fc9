// Stands in for the Unity engine's UI, audio mixer and TextMesh Pro types that the scripts in src/ name.
namespace UnityEngine.UI
{
    public class Image : Behaviour { }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, Center }

    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text;
        public TextAlignmentOptions alignment;
        public float fontSize = 36;
    }
}
