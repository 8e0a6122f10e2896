using Telerik.Windows.Controls.TransitionControl;

namespace Selvivik.Controls.Transitions
{
    /// <summary>
    /// A pair of transitions: the one shown when moving to the next plan and the one shown when moving back.
    /// </summary>
    public class TransitionSet
    {
        public TransitionProvider ForwardTransition { get; set; }

        public TransitionProvider BackwardTransition { get; set; }
    }
}
    /// The pair of effects the plan carousel plays: one when moving to the next plan, the other
    /// when moving back.
