using System;
using Xamarin.Forms;

namespace EvriTo.CustomLayouts
{
    /// <summary>
    /// Places its children left to right, like words in a sentence, and starts a new line when the
    /// next child does not fit the width.
    /// </summary>
    public class WrapLayout : Layout<View>
    {
        const double Spacing = 4;

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var size = Arrange(widthConstraint - Padding.HorizontalThickness, null);
            return new SizeRequest(new Size(size.Width + Padding.HorizontalThickness, size.Height + Padding.VerticalThickness));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            Arrange(width, (child, bounds) => LayoutChildIntoBoundingRegion(child, new Rectangle(bounds.X + x, bounds.Y + y, bounds.Width, bounds.Height)));
        }

        /// <summary>
        /// Works out each visible child's place within the width and returns the size they take.
        /// </summary>
        Size Arrange(double width, Action<View, Rectangle> place)
        {
            double left = 0, top = 0, lineHeight = 0, usedWidth = 0;
            foreach (var child in Children)
            {
                if (!child.IsVisible)
                {
                    continue;
                }
                var request = child.Measure(width, double.PositiveInfinity).Request;
                if (left > 0 && left + request.Width > width)
                {
                    left = 0;
                    top += lineHeight + Spacing;
                    lineHeight = 0;
                }
                place?.Invoke(child, new Rectangle(left, top, request.Width, request.Height));
                left += request.Width + Spacing;
                lineHeight = Math.Max(lineHeight, request.Height);
                usedWidth = Math.Max(usedWidth, left - Spacing);
            }
            return new Size(usedWidth, top + lineHeight);
        }
    }
}
