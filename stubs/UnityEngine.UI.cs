// Plain stand-in for UnityEngine.UI, written from Lash's calls; not Unity's code.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
public partial class Graphic : UIBehaviour { public Color color = Color.white; public bool raycastTarget = true; public RectTransform rectTransform => transform as RectTransform; }
public partial class InputField : UIBehaviour { public string text = ""; public bool isFocused; }
// Layout groups are plain behaviours: they keep their settings and move nothing.
public partial class LayoutGroup : UIBehaviour { }
public partial class HorizontalLayoutGroup : LayoutGroup { public float spacing; }
public partial class LayoutElement : UIBehaviour { public bool ignoreLayout; }
}
