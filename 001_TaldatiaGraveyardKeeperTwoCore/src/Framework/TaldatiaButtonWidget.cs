/*
 * Turns an existing button object into a widget. The constructor replaces its click listeners with
 * the given action, hooks it into gamepad navigation, and writes the label into its first text
 * child if it has one. It then calls Trim, which measures the button's content and freezes the
 * button at that size.
 */
using System;
using System.Linq;
using LazyBearTechnology;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    internal sealed class TaldatiaButtonWidget : TaldatiaWidget
    {
        public TaldatiaButtonWidget(GameObject root, String label, Action onClick) : base((RectTransform)root.transform, root.GetComponentsInChildren<TextMeshProUGUI>(true).FirstOrDefault())
        {
            var button = root.GetComponent<LazyButton>();
            // Clearing first means a click runs only the supplied action, not handlers the object
            // already carried.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => onClick());
            button.SetCallbacksIntoGamepadNavigationItem();
            MarkSelect(Root);
            if (Label != null)
            {
                Label.text = label;
            }
            Trim(Root);
        }

        internal static void Trim(RectTransform root)
        {
            // An object without a Content child is left exactly as it is.
            if (root.Find("Content") is not RectTransform content)
            {
                return;
            }

            // The child list is reversed so children are rebuilt before their parents, and
            // content.rect.width reflects laid-out text when it is read.
            foreach (RectTransform t in content.GetComponentsInChildren<RectTransform>(true).Reverse())
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(t);
            }

            // The measured width and a height of 22 are fixed first. The size fitters and layout
            // groups are then destroyed so nothing resizes the button afterwards.
            TaldatiaUi.Fixed(root, content.rect.width, 22f);
            TaldatiaUi.TrimArt(root, 2f);
            foreach (ContentSizeFitter fitter in root.GetComponentsInChildren<ContentSizeFitter>(true))
            {
                UnityEngine.Object.DestroyImmediate(fitter);
            }
            UnityEngine.Object.DestroyImmediate(root.GetComponent<HorizontalLayoutGroup>());
            UnityEngine.Object.DestroyImmediate(content.GetComponent<HorizontalLayoutGroup>());
            TaldatiaUi.Stretch(content, 2f, 2f, 2f, 2f);
            if (content.Find("Back") is RectTransform back)
            {
                TaldatiaUi.Stretch(back);
            }
        }
    }
}
