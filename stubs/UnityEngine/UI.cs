// Stand-in for the Unity engine's UI (UnityEngine.UI): plain holders, nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class GridLayoutGroup : Behaviour
    {
        public int constraintCount;
    }
}
