using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    // Raises its layout element's minimum width to its horizontal group's minimum width, so
    // the width only ever grows, and rebuilds the parent's layout when it does.
    internal sealed class TaldatiaKeepsRoom : MonoBehaviour
    {
        private void LateUpdate()
        {
            var rect = (RectTransform)transform;
            var element = TaldatiaUi.Element(rect);
            var needed = rect.GetComponent<HorizontalLayoutGroup>()?.minWidth ?? 0f;
            // The half-unit margin stops float jitter from rebuilding the layout every frame.
            if (needed <= element.minWidth + 0.5f)
            {
                return;
            }
            element.minWidth = needed;
            // The parent is rebuilt so its layout picks up the larger minimum.
            LayoutRebuilder.MarkLayoutForRebuild((RectTransform)rect.parent);
        }
    }
}
