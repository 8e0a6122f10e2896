/*
 * Shrinks the font of every TextBlock inside a Grid so that their text, measured at MaxFontSize,
 * fits the grid's height and each TextBlock's column width. On every SizeChanged,
 * CalculateFontSize measures each text with MeasureText and turns any overflow into a reduced
 * size. It keeps the smallest of these sizes and applies it to all the TextBlocks, so they stay
 * uniform.
 */
using Selvivik.Common.Helper;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace Selvivik.Controls.Behaviors
{
    public class ScaleFontBehavior : Behavior<Grid>
    {
        /// <summary>
        /// Upper bound and the size at which texts are measured; defaults to 20 and is never
        /// exceeded.
        /// </summary>
        public static readonly DependencyProperty MaxFontSizeProperty = DependencyProperty.Register("MaxFontSize", typeof(double), typeof(ScaleFontBehavior), new PropertyMetadata(20.0));

        public double MaxFontSize
        {
            get => (double)GetValue(MaxFontSizeProperty);
            set => SetValue(MaxFontSizeProperty, value);
        }

        protected override void OnAttached()
        {
            // Sizes are recalculated only on resize, so the first adjustment happens on the first
            // SizeChanged.
            AssociatedObject.SizeChanged += (s, e) => CalculateFontSize();
        }

        private void CalculateFontSize()
        {
            try
            {
                var fontSize = MaxFontSize;
                var textBlocks = VisualHelper.FindVisualChildren<TextBlock>(AssociatedObject);

                var availableHeight = double.MaxValue;
                var gridDefiningRowSpan = VisualHelper.FindUpVisualTree<Grid>(AssociatedObject.Parent);
                if (gridDefiningRowSpan != null)
                {
                    // Height is limited only when this grid's row in the enclosing grid is not
                    // Auto-sized; the limit used is this grid's own ActualHeight.
                    var rowDefinition = gridDefiningRowSpan.RowDefinitions[Grid.GetRow(AssociatedObject)];
                    availableHeight = rowDefinition.Height == GridLength.Auto
                        ? double.MaxValue
                        : AssociatedObject.ActualHeight;
                }

                foreach (var textBlock in textBlocks)
                {
                    var sample = MeasureText(textBlock);

                    var marginLeftRight = textBlock.Margin.Left + textBlock.Margin.Right;
                    var marginTopBottom = textBlock.Margin.Top + textBlock.Margin.Bottom;
                    var height = sample.Height + marginTopBottom;
                    var width = sample.Width + marginLeftRight;

                    if (availableHeight < height)
                    {
                        // Example: MaxFontSize 20, text height 30, margins 4, ActualHeight 24
                        // gives height 34 > 24, scale = 30/20 = 1.5, so fontSize becomes 20/1.5 ≈
                        // 13.3.
                        var scale = (height - marginTopBottom) / (AssociatedObject.ActualHeight - marginTopBottom);
                        fontSize = Math.Min(fontSize, MaxFontSize / scale);
                    }

                    // The column comes from the TextBlock's Grid.Column on this grid; an index
                    // outside ColumnDefinitions throws and is swallowed below, leaving the fonts
                    // unchanged.
                    var columnDefinition = AssociatedObject.ColumnDefinitions[Grid.GetColumn(textBlock)];
                    var availableWidth = columnDefinition.Width == GridLength.Auto
                        ? double.MaxValue
                        : columnDefinition.ActualWidth;
                    if (availableWidth < width)
                    {
                        var scale = (width - marginLeftRight) / (columnDefinition.ActualWidth - marginLeftRight);
                        fontSize = Math.Min(fontSize, MaxFontSize / scale);
                    }
                }

                // Every ratio is taken against MaxFontSize and fontSize restarts at MaxFontSize on
                // each call, so the size can grow back when space returns.
                foreach (var textBlock in textBlocks)
                    textBlock.FontSize = fontSize;
            }
            catch (Exception)
            {
                //Swallow all exceptions, it's not important to crash the application if the font scaling fails at any moment
            }
        }

        private Size MeasureText(TextBlock tb)
        {
            // Measured at MaxFontSize rather than the current size, so the ratios stay relative to
            // MaxFontSize however far the text was shrunk before.
            var formattedText = new FormattedText(tb.Text,
                CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                new Typeface(tb.FontFamily, tb.FontStyle, tb.FontWeight, tb.FontStretch),
                MaxFontSize,
                Brushes.Black);
            return new Size(formattedText.Width, formattedText.Height);
        }
    }
}
