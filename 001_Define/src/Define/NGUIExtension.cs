/*
 * NGUI helpers. ResetPositionForWrapContent puts a scroll view that holds a UIWrapContent back at
 * its start: UIScrollView.ResetPosition measures the content bounds, which a wrap content keeps
 * moving, so the panel's clip offset and the view's local position are set directly instead.
 */
using UnityEngine;

namespace Define.Extension
{
    public static class NGUIExtension
    {
        public enum WrappingOption
        {
            OnlyY       // the wrap content scrolls vertically: x keeps its place
        }

        public static void ResetPositionForWrapContent(this UIScrollView scrollView, Vector2 clipOffset, Vector2 localPosition, WrappingOption option)
        {
            UIPanel panel = scrollView.panel;
            scrollView.DisableSpring();

            Vector2 offset = panel.clipOffset;
            Vector3 pos = scrollView.transform.localPosition;
            offset.y = clipOffset.y;
            pos.y = localPosition.y;

            panel.clipOffset = offset;
            scrollView.transform.localPosition = pos;
        }
    }
}
