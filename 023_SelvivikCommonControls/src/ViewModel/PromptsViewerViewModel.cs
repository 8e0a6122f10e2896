/*
 * Supplies a prompts viewer with a prompt collection and a selected prompt. Both fill themselves
 * on read: the collection is created empty, and the selection falls back to the collection's first
 * item.
 */
using Selvivik.CommonControls.Model;
using Selvivik.Entities;
using System.Linq;

namespace Selvivik.CommonControls.ViewModel
{
    public class PromptsViewerViewModel : SelvivikViewModelBase
    {
        private PromptModelCollection _Prompt_Model_Collection;
        public PromptModelCollection Prompt_Model_Collection
        {
            get
            {
                if (_Prompt_Model_Collection == null)
                {
                    _Prompt_Model_Collection = new PromptModelCollection();
                }
                return _Prompt_Model_Collection;
            }
            set { _Prompt_Model_Collection = value; OnPropertyChanged(() => Prompt_Model_Collection); }
        }

        private PromptModel _SelectedPromptModel;
        public PromptModel SelectedPromptModel
        {
            get
            {
                // While the collection is empty the selection stays null, and the fallback runs
                // again on the next read. Setting the selection to null also triggers it again.
                if (_SelectedPromptModel == null)
                {
                    _SelectedPromptModel = Prompt_Model_Collection.FirstOrDefault();
                }
                return _SelectedPromptModel;
            }
            set { _SelectedPromptModel = value; OnPropertyChanged(() => SelectedPromptModel); }
        }
    }
}
