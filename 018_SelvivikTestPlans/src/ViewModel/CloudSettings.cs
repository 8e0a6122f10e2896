namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// The cloud sign-in of the selected user, kept on the run step; a run that does not use the
    /// EUC user needs its token.
    /// </summary>
    public class CloudSettings
    {
        public string Token { get; set; }
    }
}
