// Stand-in for Unity's UI (UnityEngine.UI), which is not rebuilt: only what the scripts set and read.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
        public Color color;
    }

    public class Button : Component
    {
        public bool interactable;
    }
}
