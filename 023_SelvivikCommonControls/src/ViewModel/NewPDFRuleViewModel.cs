/*
 * Declares a view-model class that holds no state and whose constructor does nothing.
 */
namespace Selvivik.CommonControls.ViewModel
{
    public class NewPDFRuleViewModel
    {
        public NewPDFRuleViewModel() { }
    }
}
