using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using LazyBearTechnology;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    // Gamepad navigation for mod pages: each move is aimed from the focused item's current
    // on-screen box at the nearest item in the move's direction, within the same zone.
    internal static class TaldatiaPageNavigation
    {
        private static readonly GUIDirection[] _directions = { GUIDirection.Up, GUIDirection.Down, GUIDirection.Left, GUIDirection.Right };
        private static readonly FieldInfo _selectableItems = AccessTools.Field(typeof(GamepadNavigationController), "selectableItems");

        // Whether any item that can step has another item beside it, left or right.
        internal static bool AnyStepperSharesLine(Component window)
        {
            Canvas.ForceUpdateCanvases();
            // Only active items in group 0 take part.
            var items = window.GetComponentsInChildren<GamepadNavigationItem>().Where(item => item.group == 0 && item.Active).ToList();
            foreach (var stepper in items.Where(TaldatiaWidget.CanStep))
            {
                var others = items
                    .Where(other => other != stepper &&
                        !other.transform.IsChildOf(stepper.transform) && !stepper.transform.IsChildOf(other.transform) &&
                        TaldatiaNavigationZone.Of(other) == TaldatiaNavigationZone.Of(stepper))
                    .Select(other => WorldBox((RectTransform)other.transform))
                    .ToList();
                var box = WorldBox((RectTransform)stepper.transform);
                if (TaldatiaNavigationPicker.Pick(box, others, GUIDirection.Left) >= 0 ||
                    TaldatiaNavigationPicker.Pick(box, others, GUIDirection.Right) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        // A side press steps the focused item when sides step and it can; otherwise it moves.
        internal static bool Side(Component window, GamepadNavigationController controller, int delta, GUIDirection direction, bool sidesStep)
        {
            if (!LazyInput.IsGamepadActive)
            {
                return false;
            }
            var focused = controller.FocusedItem;
            // If the item cannot step, the press falls back to a move.
            if (focused != null && sidesStep && TaldatiaWidget.TryStep(focused, delta))
            {
                return true;
            }
            Move(window, controller, direction);
            return true;
        }

        internal static bool Trigger(GamepadNavigationController controller, int delta)
        {
            if (LazyInput.IsGamepadActive && controller.FocusedItem is { } focused)
            {
                return TaldatiaWidget.TryStep(focused, delta);
            }
            return false;
        }

        internal static void AddStepTips(List<LazyGameKeyTip> tips, bool triggers)
        {
            if (triggers)
            {
                tips.Add(new(GameKey.PrevSubTab, "tip_prev", true, true, true));
                tips.Add(new(GameKey.NextSubTab, "tip_next", true, true, true));
            }
            else
            {
                tips.Add(new(GameKey.DpadLeft, "-", true, true, false));
                tips.Add(new(GameKey.DpadRight, "+", true, true, false));
            }
        }

        // Sets the focused item's destination for each direction, or the item itself where
        // nothing lies that way.
        internal static void Aim(Component window, GamepadNavigationItem focused)
        {
            Canvas.ForceUpdateCanvases();
            var zone = TaldatiaNavigationZone.Of(focused);
            var items = window.GetComponentsInChildren<GamepadNavigationItem>()
                .Where(item => item != focused && item.group == 0 && item.Active && TaldatiaNavigationZone.Of(item) == zone).ToList();
            var boxes = items.Select(item => WorldBox((RectTransform)item.transform)).ToList();
            var box = WorldBox((RectTransform)focused.transform);
            foreach (var direction in _directions)
            {
                var i = TaldatiaNavigationPicker.Pick(box, boxes, direction);
                // Pointing at itself where nothing lies that way blocks the controller's own
                // fallback choice.
                focused.SetCustomDirectionItem(direction, i < 0 ? focused : items[i], false);
            }
        }

        internal static bool Move(Component window, GamepadNavigationController controller, GUIDirection direction)
        {
            if (!LazyInput.IsGamepadActive)
            {
                return false;
            }
            var focused = controller.FocusedItem;
            // Re-lists the controller's items when the window's live items differ from them.
            var live = window.GetComponentsInChildren<GamepadNavigationItem>();
            var listed = (List<GamepadNavigationItem>)_selectableItems.GetValue(controller);
            // Any change in count or membership triggers a re-list, keeping the current focus.
            if (live.Length != listed.Count || live.Any(item => !listed.Contains(item)))
            {
                controller.ReinitItems(false, null, focused);
            }
            if (focused != null && focused.group == 0)
            {
                Aim(window, focused);
            }
            controller.Navigate(direction);
            return true;
        }

        internal static Rect WorldBox(RectTransform rect)
        {
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            var box = Rect.MinMaxRect(corners[0].x, corners[0].y, corners[2].x, corners[2].y);
            // Inside a scroll view the box is shifted by the distance between the content's
            // top and the viewport's top.
            if (rect.GetComponentInParent<ScrollRect>() is { content: { } content, viewport: { } viewport })
            {
                content.GetWorldCorners(corners);
                var contentBottom = corners[1].y;
                viewport.GetWorldCorners(corners);
                // Corner 1 is top-left; the shift adds the viewport top minus the content top.
                box.y += corners[1].y - contentBottom;
            }
            return box;
        }

        // Scrolls the enclosing scroll view so the target is inside its viewport.
        internal static void KeepInView(RectTransform target)
        {
            if (target.GetComponentInParent<ScrollRect>() is not { viewport: { } viewport } scroll)
            {
                return;
            }
            Canvas.ForceUpdateCanvases();
            var local = RectTransformUtility.CalculateRelativeRectTransformBounds(viewport, target);
            var view = viewport.rect;
            // A positive overflow means the target sticks out above the viewport, a negative one
            // below it.
            var overflow = local.max.y > view.yMax ? local.max.y - view.yMax
                : local.min.y < view.yMin ? local.min.y - view.yMin
                : 0f;
            if (overflow == 0f)
            {
                return;
            }
            // Inertia is stopped first so it does not carry the view past the new position.
            scroll.StopMovement();
            // With no other item further that way, scroll all the way to that end.
            if (!HasControlBeyond(scroll, target, overflow > 0f))
            {
                scroll.verticalNormalizedPosition = overflow > 0f ? 1f : 0f;
                return;
            }
            // Shifting the content by the overflow brings the target's edge just inside the
            // viewport.
            scroll.content.anchoredPosition -= new Vector2(0f, overflow);
        }

        // Whether any other active item in the content lies further up (or down) than the target.
        private static bool HasControlBeyond(ScrollRect scroll, RectTransform target, bool above)
        {
            var content = scroll.content;
            var box = RectTransformUtility.CalculateRelativeRectTransformBounds(content, target);
            foreach (var item in content.GetComponentsInChildren<GamepadNavigationItem>())
            {
                // The target and its parents and children are skipped so none counts as further
                // along.
                if (!item.Active || item.transform == target || item.transform.IsChildOf(target) || target.IsChildOf(item.transform))
                {
                    continue;
                }
                var other = RectTransformUtility.CalculateRelativeRectTransformBounds(content, item.transform);
                if (above ? other.max.y > box.max.y : other.min.y < box.min.y)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
