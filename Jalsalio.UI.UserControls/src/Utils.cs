/*
 * Static helpers for the user controls: a frame-driven vertical scroll animation for a
 * ScrollViewer, two visual tree searches by element type, and two checks on the focus, pointer and
 * button state of an element. None of them keeps state between calls; the scroll animation holds
 * its state in a closure that lives until its last frame unhooks it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace Jalsalio.UI.UserControls
{
    public class Utils
    {
        public static void ScrollToVerticalOffsetAnimated(ScrollViewer scrollViewer, double offset, double timeMs)
        {
            var startOffset = scrollViewer.VerticalOffset;
            double delta = offset - startOffset;

			// The target is clamped into 0..ScrollableHeight and delta is recomputed from the
			// clamped target; if the clamped distance is zero, there is nothing to animate.
			if (offset < 0)
			{
				offset = 0;
				delta = -scrollViewer.VerticalOffset;
			}

			if (offset > scrollViewer.ScrollableHeight)
			{
				offset = scrollViewer.ScrollableHeight;
				delta = scrollViewer.ScrollableHeight - scrollViewer.VerticalOffset;
			}

			if (delta == 0)
			{
				return;
			}

			// speed is in units per second and carries delta's sign, so animationTime comes back
			// to timeMs/1000 seconds. For example, start 100, target 400 and timeMs 300 give delta
			// 300, speed 1000 and animationTime 0.3 s, so a frame at 0.15 s scrolls to 250. A
			// timeMs of 0 makes speed infinite and animationTime 0, so the first frame jumps
			// straight to the target.
			double speed = Math.Abs(1000 * delta / timeMs) * Math.Sign(delta);
            double animationTime = Math.Abs(delta / speed);
            DateTime startTime = DateTime.Now;

            // The handler is declared before it is assigned so the lambda can unsubscribe itself.
            // It runs once per rendered frame, and on its last frame it sets the exact target, so
            // the end position does not depend on frame timing.
            EventHandler onRendering = null;
            onRendering = (object sender, EventArgs args) =>
            {
                double eventTime = (DateTime.Now - startTime).TotalSeconds;
                if (eventTime >= animationTime)
                {
                    scrollViewer.ScrollToVerticalOffset(offset);
                    CompositionTarget.Rendering -= onRendering;
                }
                else
                {
                    scrollViewer.ScrollToVerticalOffset(startOffset + eventTime * speed);
                }
            };

            CompositionTarget.Rendering += onRendering;
        }

        /// <summary>
        /// Depth-first search that tests each child before descending into it. It returns the first
        /// match in that order, or null when nothing matches or depObj is null.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                int visualChildrenCount = 0;

                visualChildrenCount = VisualTreeHelper.GetChildrenCount(depObj);

                for (int i = 0; i < visualChildrenCount; i++)
                {
                    var child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }

                    T childItem = FindVisualChild<T>(child);
                    if (childItem != null)
                    {
                        return childItem;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike FindVisualChild, this looks only at direct children; it returns an empty list
        /// when none match and null only for a null depObj.
        /// </summary>
        public static IList<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                int visualChildrenCount = 0;

                visualChildrenCount = VisualTreeHelper.GetChildrenCount(depObj);

                IList<T> visualChildrenList = new List<T>();
                for (int i = 0; i < visualChildrenCount; i++)
                {
                    var child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        visualChildrenList.Add((T)child);
                    }
                }

                return visualChildrenList;
            }
            return null;
        }

        /// <summary>
        /// True only while the element has keyboard focus and either the left button is held with
        /// the pointer over it, or Jalsalio.UI.WPF.Keyboard.IsKeyPressed reports true.
        /// </summary>
        public static bool IsInteractedFromUI(UIElement uiElement)
        {
            bool isInteractedFromUI 
                = uiElement.IsKeyboardFocused == true
                  && (
                        (
                            uiElement.IsMouseOver == true
                            && Mouse.LeftButton == MouseButtonState.Pressed
                        )
                      || Jalsalio.UI.WPF.Keyboard.IsKeyPressed()
                        );

            return isInteractedFromUI;
        }

        /// <summary>
        /// True while the element has keyboard focus, the pointer is over it and the left button is
        /// up, as right after a click on it ends; key state is not considered.
        /// </summary>
        public static bool IsJustFinishedInteractedFromUI(UIElement uiElement)
        {
            bool isJustFinishedInteractedFromUI
                = uiElement.IsKeyboardFocused == true
                  &&
                  (
                      uiElement.IsMouseOver == true
                      && Mouse.LeftButton == MouseButtonState.Released
                  );

            return isJustFinishedInteractedFromUI;
        }
    }
}
