/*
 * Draws a pie chart on a canvas from ItemsSource, one wedge per (name, value) pair, sized by that
 * pair's share of the total. Every change of ItemsSource, of the collection's contents (when it
 * raises CollectionChanged) and of the control's size calls Plot. Plot throws away all children
 * and builds the pie again from scratch, so no drawing state is carried over between plots. Each
 * wedge gets a tip that becomes visible only while the mouse is over that wedge.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LanviRo.Light.Controls
{
    /// <summary>
    /// A pie of the device's storage: one PiePiece for each (name, bytes) pair of ItemsSource, each with its
    /// PiePieceTip, shown while the mouse is over the piece.
    /// </summary>
    public class VolumeUsageChart : Canvas
    {
        /// <summary>
        /// The brushes are taken in turn by wedge index modulo 5, so the sixth wedge is SteelBlue
        /// again.
        /// </summary>
        private static readonly Brush[] PieceBrushes =
            {
                Brushes.SteelBlue, Brushes.Goldenrod, Brushes.IndianRed, Brushes.Gray, Brushes.Gainsboro
            };

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(VolumeUsageChart),
                new FrameworkPropertyMetadata(null, OnItemsSourceChanged));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// The chart stops listening to the old collection so that it no longer triggers replots
        /// here. A collection that doesn't implement INotifyCollectionChanged is plotted only now
        /// and on later resizes, so changes to its contents go unseen.
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (VolumeUsageChart)d;
            var oldItems = e.OldValue as INotifyCollectionChanged;
            if (oldItems != null)
            {
                oldItems.CollectionChanged -= chart.OnItemsChanged;
            }
            var newItems = e.NewValue as INotifyCollectionChanged;
            if (newItems != null)
            {
                newItems.CollectionChanged += chart.OnItemsChanged;
            }
            chart.Plot();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Plot();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            Plot();
        }

        /// <summary>
        /// Runs on every trigger and rebuilds the whole chart. Clearing first drops the old pieces
        /// together with their mouse handlers.
        /// </summary>
        private void Plot()
        {
            Children.Clear();
            // OfType silently drops any item that isn't exactly a KeyValuePair<string, double>, so
            // such items neither draw nor count toward the total.
            var items = ItemsSource == null
                            ? new List<KeyValuePair<string, double>>()
                            : ItemsSource.OfType<KeyValuePair<string, double>>().ToList();
            double total = items.Sum(item => item.Value);
            // Null, empty or all-zero data draws nothing and leaves the canvas empty after the
            // Clear. So does a size not yet laid out, and OnRenderSizeChanged plots again once a
            // real size arrives.
            if (total <= 0 || ActualWidth <= 0 || ActualHeight <= 0)
            {
                return;
            }

            // The pie leaves room around it for the tips' callout lines.
            double radius = System.Math.Max(0, System.Math.Min(ActualWidth, ActualHeight) / 2 - 16);
            double angle = 0;
            for (int i = 0; i < items.Count; i++)
            {
                // Worked example: values 30 and 10 give a total of 40. The first wedge spans 270
                // degrees starting at 0, and the second spans 90 degrees starting at 270.
                double wedge = items[i].Value / total * 360;
                var piece = new PiePiece
                    {
                        Name = items[i].Key,
                        CentreX = ActualWidth / 2,
                        CentreY = ActualHeight / 2,
                        Radius = radius,
                        RotationAngle = angle,
                        WedgeAngle = wedge,
                        PieceValue = items[i].Value,
                        Fill = PieceBrushes[i % PieceBrushes.Length]
                    };
                var tip = new PiePieceTip(piece);
                piece.MouseEnter += (sender, e) => tip.Opacity = 1;
                piece.MouseLeave += (sender, e) => tip.Opacity = 0;
                // All four elements go in after the piece and in this order, so each tip and its
                // texts draw above their own piece and above every earlier piece.
                Children.Add(piece);
                Children.Add(tip);
                Children.Add(tip.SuperText);
                Children.Add(tip.SubText);
                angle += wedge;
            }
        }
    }
}
