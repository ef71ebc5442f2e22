/*
 * Lets a FrameworkElement host any single Visual, including non-framework ones, by adding it as
 * its only visual child. Setting Child removes the old visual before adding the new one, and the
 * visual-child overrides report zero or one child to match.
 */
using System.Windows;
using System.Windows.Media;

namespace QueuingSystemSDK.WPF
{

    /// <summary>
    /// ContentProperty lets XAML put the hosted visual directly inside the element's tags.
    /// </summary>
    [System.Windows.Markup.ContentProperty("Child")]
    public class VisualWrapper<T> : FrameworkElement where T : Visual
    {
        T _child;
        public T Child
        {
            get
            {
                return _child;
            }
            set
            {
                // Removing the old child first keeps a visual from having two parents and keeps
                // the count at one.
                if (this._child != null)
                {
                    this.RemoveVisualChild(_child);
                }
                _child = value;
                if (value != null)
                {
                    this.AddVisualChild(_child);

                }
            }
        }

        /// <summary>
        /// Index 0 is the only valid index, and only while a child is set.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (_child != null && index == 0)
            {
                return _child;
            }

            // We don't meet our own indexing specifications
            throw new System.ArgumentOutOfRangeException("index");
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return this._child != null ? 1 : 0;
            }
        }
    }

    /// <summary>
    /// A non-generic form, since XAML cannot easily name a generic type.
    /// </summary>
    public class VisualWrapper : VisualWrapper<Visual>
    {

    }
}
