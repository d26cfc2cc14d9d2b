// Stand-in for Unity's UI package (not Unity's code): the UI components that the app's scripts
// use, with the state they read and write. Nothing is drawn; the host's "show" prints it.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class RawImage : MonoBehaviour
    {
        public Texture texture;
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class InputField : MonoBehaviour
    {
        public string text;
    }

    public class ScrollRect : MonoBehaviour
    {
        /// <summary>1 is the top, 0 the bottom.</summary>
        public float verticalNormalizedPosition = 1f;
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor;
    }

    public class Outline : Shadow
    {
    }
}
