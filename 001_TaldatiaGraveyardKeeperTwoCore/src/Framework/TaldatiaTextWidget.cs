using TMPro;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

// A row that is only text, with no control.
internal sealed class TaldatiaTextWidget : TaldatiaWidget
{
    public TaldatiaTextWidget(TextMeshProUGUI text) : base(text.rectTransform, text) { }

    // With a root other than the text's own rect.
    public TaldatiaTextWidget(RectTransform root, TextMeshProUGUI text) : base(root, text) { }
}
