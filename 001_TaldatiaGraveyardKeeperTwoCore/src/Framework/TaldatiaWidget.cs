/*
 * Base for controls rooted at a RectTransform. It tracks an interactable flag shown through a
 * CanvasGroup, and lets gamepad navigation select or step the control. GamepadStop adds marker
 * components to the root, and the static helpers find them later by component search. The select
 * and step callbacks wired there fire only while Interactable is true. Interactable also reads
 * false when an enclosing CanvasGroup blocks input.
 */
using LazyBearTechnology;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

internal abstract class TaldatiaWidget
{
    protected TaldatiaWidget(RectTransform root, TextMeshProUGUI label = null)
    {
        Root = root;
        Label = label;
    }

    public RectTransform Root { get; }

    public TextMeshProUGUI Label { get; }

    internal string PromptTitle { get; set; } = string.Empty;

    /// <summary>
    /// An explicit PromptTitle wins, then the label's text, then the fallback. For example, an
    /// empty PromptTitle and a label reading "Volume" give "Volume".
    /// </summary>
    protected string TitleText => PromptTitle.Length > 0 ? PromptTitle : string.IsNullOrEmpty(Label?.text) ? TaldatiaUiText.PromptFallbackTitle : Label.text;

    internal bool ManagedByComponent { get; set; }

    private bool _interactable = true;
    private CanvasGroup _group;

    public bool Interactable
    {
        get => _interactable && !BlockedByAParent;
        set
        {
            _interactable = value;

            // A sibling tracks its own status and owns its group; running a second one
            // here could re-enable a control the other has disabled.
            if (ManagedByComponent)
            {
                return;
            }

            if (_group is null)
            {
                // Created on the first assignment, even an assignment of true, and reused after
                // that.
                _group = Root.gameObject.AddComponent<CanvasGroup>();
            }

            _group.alpha = value ? 1f : 0.5f;
            _group.interactable = value;
        }
    }

    private bool BlockedByAParent
    {
        get
        {
            // The search includes Root's own group, so a group set here counts too. It walks
            // outward and stops at a group that ignores its parents.
            foreach (CanvasGroup ancestor in Root.GetComponentsInParent<CanvasGroup>(false))
            {
                if (!ancestor.interactable)
                {
                    return true;
                }

                if (ancestor.ignoreParentGroups)
                {
                    break;
                }
            }

            return false;
        }
    }

    public virtual void Refresh()
    {
        // Most rows hold a fixed value, so by default there is nothing to redraw.
    }

    // Installs this control as a pad stop, and returns the new navigation item in case
    // the caller wants the rest of it.
    protected GamepadNavigationItem GamepadStop(System.Action<int> step = null, System.Action select = null)
    {
        GamepadNavigationItem item = Root.gameObject.AddComponent<GamepadNavigationItem>();
        if (select != null)
        {
            // An empty marker; TakesSelect finds it by type to learn that this control handles
            // select.
            Root.gameObject.AddComponent<SelectTaker>();

            item.OnSelect.AddListener((() =>
            {
                if (Interactable)
                {
                    select();
                }
            }));
        }

        if (step != null)
        {
            Root.gameObject.AddComponent<Stepper>().Step = delta =>
            {
                if (Interactable)
                {
                    step(delta);
                }
            };
        }

        return item;
    }

    internal static bool TakesSelect(Component box)
    {
        return box.GetComponentInChildren<SelectTaker>(true) != null;
    }

    internal static bool CanStep(GamepadNavigationItem item)
    {
        Stepper stepper = item.GetComponent<Stepper>();
        return stepper is not null && stepper.Step != null;
    }

    internal static bool HasStepper(Component box)
    {
        return box.GetComponentInChildren<Stepper>(true) != null;
    }

    internal static void UnmarkSelect(Component root)
    {
        foreach (SelectTaker taker in root.GetComponentsInChildren<SelectTaker>(true))
        {
            // DestroyImmediate removes the marker at once, so a TakesSelect check right after
            // reports false. Destroy would leave it until the end of the frame.
            Object.DestroyImmediate(taker);
        }
    }

    internal static void MarkSelect(Component root)
    {
        root.gameObject.AddComponent<SelectTaker>();
    }

    /// <summary>
    /// Returns false when the item has no stepper or no callback, and true once the step has run.
    /// </summary>
    internal static bool TryStep(GamepadNavigationItem item, int delta)
    {
        Stepper stepper = item.GetComponent<Stepper>();
        if (stepper?.Step == null)
        {
            return false;
        }

        stepper.Step(delta);
        return true;
    }

    private sealed class SelectTaker : MonoBehaviour
    {
    }

    private sealed class Stepper : MonoBehaviour
    {
        public System.Action<int> Step { get; set; }
    }
}
