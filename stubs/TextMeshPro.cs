// Plain stand-in for TextMeshPro (TMPro), written from Lash's calls; not its code.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
public enum TextAlignmentOptions { Left, Center, Right }
public partial class TMP_FontAsset : ScriptableObject { }
public partial class TMP_Text : Graphic
{
    public string text = "";
    public TMP_FontAsset font;
    public float fontSize = 36;
    public TextAlignmentOptions alignment;
}
public partial class TextMeshProUGUI : TMP_Text { }
public partial class TMP_InputField : UIBehaviour { public string text = ""; public bool isFocused; }
}
