/*
 * Declares an inheritable attached flag, default false, that can turn transitions off for an
 * element and every element below it.
 */
using System.Windows;

namespace QueuingSystemSDK.WPF
{
    public static class TransitionAssist
    {

        public static void SetDisableTransitions(DependencyObject element, bool value)
        {
            element.SetValue(DisableTransitionsProperty, value);
        }

        public static bool GetDisableTransitions(DependencyObject element)
        {
            return (bool)element.GetValue(DisableTransitionsProperty);
        }

        /// <summary>
        /// Inherits means that setting the flag on a container makes GetDisableTransitions return
        /// true for its descendants unless they override it.
        /// </summary>
        public static readonly DependencyProperty DisableTransitionsProperty =
            DependencyProperty.RegisterAttached("DisableTransitions", typeof(bool),
            typeof(TransitionAssist), new FrameworkPropertyMetadata(false,
            FrameworkPropertyMetadataOptions.Inherits));
    }
}
