using System.Threading.Tasks;
using System.Windows;

namespace Selvivik.Common.Data.LoB.Crud
{
    /// <summary>The answer of a question dialog.</summary>
    public enum DialogResult
    {
        Yes,
        No
    }

    /// <summary>Asks the user a Yes/No question over the given owner window.</summary>
    public static class MessageBoxHelper
    {
        public static Task<DialogResult> ShowQuestionDialog(string message, Window owner)
        {
            MessageBoxResult answer = owner != null
                ? MessageBox.Show(owner, message, "Question", MessageBoxButton.YesNo, MessageBoxImage.Question)
                : MessageBox.Show(message, "Question", MessageBoxButton.YesNo, MessageBoxImage.Question);
            return Task.FromResult(answer == MessageBoxResult.Yes ? DialogResult.Yes : DialogResult.No);
        }
    }

    /// <summary>A tree item of a list that is not versioned; DataObject is the item it shows.</summary>
    public class NonVersionableTreeViewItem
    {
        public object DataObject { get; set; }
    }

    /// <summary>A subject area of a non-versioned list, with the link specified for it.</summary>
    public class NonVersionableSAItem
    {
        public string Name { get; set; }

        public string Link_Value { get; set; }
    }
}
