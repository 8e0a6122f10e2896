// Stand-in for Telerik UI for WPF: transition descriptions (plain: they describe, nothing animates).
namespace Telerik.Windows.Controls.TransitionControl
{
    public abstract class TransitionProvider
    {
    }
}

namespace Telerik.Windows.Controls.TransitionEffects
{
    public enum RotationDirection
    {
        Left,
        Right,
    }

    public class PerspectiveRotationTransition : Telerik.Windows.Controls.TransitionControl.TransitionProvider
    {
        public RotationDirection Direction { get; set; }
    }
}
