// Stand-in for Unity's UI package (UnityEngine.UI and UnityEngine.Events): plain components with
// the values that the game and its Easy Save user types read and write; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events {
    public delegate void UnityAction();

    public class UnityEvent {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => _listeners.Add(call);

        public void Invoke() {
            foreach (var call in _listeners.ToArray()) {
                call();
            }
        }
    }
}

namespace UnityEngine.EventSystems {
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI {
    public class Graphic : EventSystems.UIBehaviour {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public class MaskableGraphic : Graphic {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public bool preserveAspect { get; set; }
        public bool fillCenter { get; set; } = true;
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public float fillAmount { get; set; } = 1f;
        public bool fillClockwise { get; set; } = true;
        public int fillOrigin { get; set; }
        public float alphaHitTestMinimumThreshold { get; set; }
    }

    public class Selectable : EventSystems.UIBehaviour {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable {
        public class ButtonClickedEvent : UnityEvent { }
        /// <summary>
        /// No pointer input reaches a button in this stub, so onClick fires only when code invokes
        /// it; in Unity a click on an interactable button fires it.
        /// </summary>
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class LayoutElement : EventSystems.UIBehaviour {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
        public float flexibleWidth { get; set; } = -1;
        public float flexibleHeight { get; set; } = -1;
    }

    public class CanvasScaler : EventSystems.UIBehaviour {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public enum Unit { Centimeters, Millimeters, Inches, Points, Picas }

        public ScaleMode uiScaleMode { get; set; }
        public float referencePixelsPerUnit { get; set; } = 100;
        public float scaleFactor { get; set; } = 1;
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
        public Unit physicalUnit { get; set; } = Unit.Points;
        public float fallbackScreenDPI { get; set; } = 96;
        public float defaultSpriteDPI { get; set; } = 96;
        public float dynamicPixelsPerUnit { get; set; } = 1;
    }

    /// <summary>
    /// Nothing is ever resized here; Unity's fitter sets the object's size from its content.
    /// </summary>
    public class ContentSizeFitter : EventSystems.UIBehaviour {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }

    public class GraphicRaycaster : EventSystems.UIBehaviour {
        public enum BlockingObjects { None, TwoD, ThreeD, All }
        public bool ignoreReversedGraphics { get; set; } = true;
        public BlockingObjects blockingObjects { get; set; }
    }

    public class LayoutGroup : EventSystems.UIBehaviour {
        public TextAnchor childAlignment { get; set; }
    }

    public class HorizontalOrVerticalLayoutGroup : LayoutGroup {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
    }

    /// <summary>
    /// Children are never arranged in this stub; Unity's vertical group sets their positions and
    /// sizes from the spacing, alignment and expand flags.
    /// </summary>
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
