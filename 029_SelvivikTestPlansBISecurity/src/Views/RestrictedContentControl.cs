using System.Windows;
using System.Windows.Controls;

namespace Selvivik.Core
{
    /// <summary>
    /// A content control that keeps its content within the space its container gives it: the
    /// content is measured against that space and never asks for more, so a large content
    /// scrolls or clips inside a fixed-size window instead of growing it.
    /// </summary>
    public class RestrictedContentControl : ContentControl
    {
        protected override Size MeasureOverride(Size constraint)
        {
            Size desired = base.MeasureOverride(constraint);
            return new Size(
                double.IsInfinity(constraint.Width) ? desired.Width : System.Math.Min(desired.Width, constraint.Width),
                double.IsInfinity(constraint.Height) ? desired.Height : System.Math.Min(desired.Height, constraint.Height));
        }
    }
}
