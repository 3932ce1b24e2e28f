// Stand-in for Unity's engine: the UI (Canvas, UIBehaviour, Graphic, Text, Image, RawImage, Selectable, Button).
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        /// <summary>
        /// Fixed at 1 and read-only, unlike Unity, where it can be set and a CanvasScaler changes
        /// it.
        /// </summary>
        public float scaleFactor { get; } = 1f;
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}

namespace UnityEngine.Assertions
{
    // QualitySpecificAsset names the namespace but calls nothing in it.
    public static class Assert { }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }
}
