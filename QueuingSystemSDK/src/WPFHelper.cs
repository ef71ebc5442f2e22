/*
 * Adds extension helpers for WPF: a recursive search of the visual tree by element type, and
 * checks that find the first non-primary monitor so a window can fill it. Screens come from
 * Windows Forms because WPF has no list of monitors.
 */
using System.Collections.Generic; 
using System.Linq; 
using System.Windows; 
using System.Windows.Interop;
using System.Windows.Media;
using Screen = System.Windows.Forms.Screen; 

namespace QueuingSystemSDK
{
    public static class WPFHelper
    {
        /// <summary>
        /// Depth-first and in order: each match comes before its own descendants, matches nested in
        /// other matches are included too, and obj itself is never checked.
        /// </summary>
        public static List<T> GetChilds<T>(this DependencyObject obj) where T : FrameworkElement
        {
            DependencyObject child = null;
            List<T> childList = new List<T>();

            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);
                if (child is T)
                {
                    childList.Add((T)child);
                }
                childList.AddRange(GetChilds<T>(child));
            }
            return childList;
        }

        public static void MaximizeToSecondaryMonitor(this Window window)
        {
            // Uses the first non-primary screen in AllScreens order; with one monitor, nothing
            // changes.
            var secondaryScreen = Screen.AllScreens.Where(s => !s.Primary).FirstOrDefault();

            if (secondaryScreen != null)
            {
                if (!window.IsLoaded)
                {
                    // Before the window is shown, Manual startup makes the Left and Top set below
                    // take effect.
                    window.WindowStartupLocation = WindowStartupLocation.Manual;
                }

                var workingArea = secondaryScreen.WorkingArea;
                window.Left = workingArea.Left;
                window.Top = workingArea.Top;
                window.Width = workingArea.Width;
                window.Height = workingArea.Height;

                // If the window is shown, ensure it is maximized.
                if (window.IsLoaded)
                {
                    // Switching to Normal first makes the next Maximized a real state change, so
                    // the window maximizes on the monitor it now sits on even if it was already
                    // maximized.
                    window.WindowState = WindowState.Normal;
                    window.WindowState = WindowState.Maximized;
                }
            }
        }

        /// <summary>
        /// The window argument is not used; the result depends only on whether any non-primary
        /// screen exists.
        /// </summary>
        public static bool HasSecondaryScreen(this Window window)
        {
            var secondaryScreen = Screen.AllScreens.Where(s => !s.Primary).FirstOrDefault();

            if (secondaryScreen != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
