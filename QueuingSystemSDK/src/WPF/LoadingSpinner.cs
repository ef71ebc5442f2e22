/*
 * Adds attached properties that lay a loading overlay over a Grid. Setting Trigger to true builds,
 * or reuses, a translucent white child Grid spanning all rows and columns, and fills it with an
 * indeterminate ProgressBar styled by the "CircularProgressBar" resource. Setting it to false
 * hides that overlay. The overlay Grid is kept in a private attached property, so each parent
 * holds one overlay across toggles.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace QueuingSystemSDK.WPF
{
    public class LoadingSpinner
    {
        public static readonly DependencyProperty TriggerProperty =
            DependencyProperty.RegisterAttached("Trigger", typeof(bool), typeof(LoadingSpinner), new PropertyMetadata(false, TriggerCallback));

        /// <summary>
        /// Read only when Trigger changes, so set Size before turning Trigger on.
        /// </summary>
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.RegisterAttached("Size", typeof(double), typeof(LoadingSpinner), new PropertyMetadata(120.0));

        public static readonly DependencyProperty SpinnerTextProperty =
            DependencyProperty.RegisterAttached("SpinnerText", typeof(string), typeof(LoadingSpinner), new PropertyMetadata(null, SpinnerTextCallback));

        /// <summary>
        /// Stores the overlay Grid on its parent so later toggles reuse the same one.
        /// </summary>
        private static readonly DependencyProperty SpinnerProperty =
            DependencyProperty.RegisterAttached("Spinner", typeof(Grid), typeof(LoadingSpinner));

        private static void SpinnerTextCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public static void SetTrigger(DependencyObject d, bool trigger)
        {
            d.SetValue(TriggerProperty, trigger);
        }

        public static void SetSize(DependencyObject d, double size)
        {
            d.SetValue(SizeProperty, size);
        }

        public static void SetSpinnerText(DependencyObject d, string text)
        {
            d.SetValue(SpinnerTextProperty, text);
        }

        private static void TriggerCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only Grid hosts get an overlay; Trigger set on any other element is ignored.
            var parentGrid = d as Grid;
            if (parentGrid == null)
            {
                return;
            }

            string text = (string)parentGrid.GetValue(SpinnerTextProperty);
            bool trigger = (bool)parentGrid.GetValue(TriggerProperty);
            double size = (double)parentGrid.GetValue(SizeProperty);

            var spinnerDecorator = parentGrid.GetValue(SpinnerProperty) as Grid;
            if (spinnerDecorator == null)
            {
                spinnerDecorator = new Grid();
                parentGrid.SetValue(SpinnerProperty, spinnerDecorator);

                // The spans are set only when the overlay is first made, so rows or columns added
                // later are not covered.
                if (parentGrid.ColumnDefinitions.Count > 0)
                {
                    Grid.SetColumnSpan(spinnerDecorator, parentGrid.ColumnDefinitions.Count);
                }
                if (parentGrid.RowDefinitions.Count > 0)
                {
                    Grid.SetRowSpan(spinnerDecorator, parentGrid.RowDefinitions.Count);
                }
            }
            // Hidden keeps the overlay in the grid's children with its layout space, rather than
            // removing it.
            spinnerDecorator.Visibility = trigger ? Visibility.Visible : Visibility.Hidden;

            if (trigger)
            {

                // The content is rebuilt on a later dispatcher pass, and on each switch to true
                // the old children are cleared and a new wrapper and bar are made.
                spinnerDecorator.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    spinnerDecorator.Background = new SolidColorBrush(Colors.White) { Opacity = 0.9 };
                    spinnerDecorator.Children.Clear();
                    var visual = new VisualWrapper
                    {
                        Width = size,
                        Height = size,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    spinnerDecorator.Children.Add(visual);

                    if (visual.Child == null)
                    {
                        visual.Child = VisualWrapperHelper.Create<ProgressBar>(
                            (bar) =>
                            {
                                var binding = new Binding("SpinnerText");

                                bar.Width = size;
                                bar.Height = size;
                                bar.HorizontalAlignment = HorizontalAlignment.Center;
                                bar.VerticalAlignment = VerticalAlignment.Center;
                                // FindResource throws if no "CircularProgressBar" style can be
                                // reached from the parent grid.
                                Style style = (Style)parentGrid.FindResource("CircularProgressBar");
                                bar.Style = style;
                                bar.Value = 0;
                                bar.IsIndeterminate = true;
                            });
                    }

                    // Added only once, so toggling Trigger many times never stacks overlays.
                    if (!parentGrid.Children.Contains(spinnerDecorator))
                    {
                        parentGrid.Children.Add(spinnerDecorator);
                    }
                }), new object[0]);
            }


        }
    }
}
