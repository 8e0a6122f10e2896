
namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    /// <summary>The step names the mapping step compares against.</summary>
    public static class MappingConstants
    {
        public const string STEP_DATACOMPARE = "Test Run";
    }

    /// <summary>The message codes the mapping step shows.</summary>
    public static class EMessageCode
    {
        public const string MESSAGE_OUTPUTWIZARD_MAPPING_UNSAVE_CHANGES = "0xBIV332";
    }

    /// <summary>The event id the data-compare test-case events carry for the mapping step.</summary>
    public enum ProductFlavorEnum
    {
        BIDataCompare = 3
    }

    public partial class MappingViewModel
    {
        /// <summary>
        /// Re-map: the columns are read again and paired by the fuzzy mapper.
        /// </summary>
        private async void ReMapAction(object item)
        {
            await AutoMapColumns(item);
        }

        /// <summary>
        /// After a step change the mapping step's running work is stopped and its busy state cleared.
        /// </summary>
        private void CleanUpAction(object item)
        {
            Task_Canceller?.Cancel();
            Is_BusyModel.SetBusyIndicator(false);
        }
    }
}
