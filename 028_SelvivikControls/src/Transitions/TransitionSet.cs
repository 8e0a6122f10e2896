using Telerik.Windows.Controls.TransitionControl;

namespace Selvivik.Controls.Transitions
{
    /// <summary>
    /// The pair of effects the plan carousel plays: one when moving to the next plan, the other
    /// when moving back.
    /// </summary>
    public class TransitionSet
    {
        public TransitionProvider ForwardTransition { get; set; }

        public TransitionProvider BackwardTransition { get; set; }
    }
}
