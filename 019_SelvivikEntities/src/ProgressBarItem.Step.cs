using System.Windows.Media;

namespace Selvivik.Entities
{
    /// <summary>Whether a step (or a test case) is the one open.</summary>
    public enum StateEnum
    {
        Closed,
        Open
    }

    public partial class ProgressBarItem
    {
        /// <summary>The step's name: its text.</summary>
        public string StepName
        {
            get { return Text; }
        }

        /// <summary>The step's name: its text.</summary>
        public string Name
        {
            get { return Text; }
        }

        public StateEnum State { get; set; }

        /// <summary>The step was shown at least once.</summary>
        public bool IsVisited { get; set; }

        public string HeaderForeground { get; set; }

        public string TitleBackground { get; set; }

        public string TitleForeground { get; set; }

        public Color BackgroundColor { get; set; }

        /// <summary>True while the step is the open one.</summary>
        public bool HasOpened()
        {
            return State == StateEnum.Open;
        }
    }
}
