namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>The windows a data-compare screen asks a command of (CommonEventArgs.Id).</summary>
    public static class WindowTypes
    {
        public const int PARAMETERS_SAVE = 1;
    }
}
