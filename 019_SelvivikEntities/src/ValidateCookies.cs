namespace Selvivik.Entities
{
    /// <summary>
    /// How a user's session cookies are checked before use (the ValidateCookies setting): the
    /// duplicates the server would refuse dropped, or checked against the request.
    /// </summary>
    public enum ValidateCookies
    {
        DuplicateCookieChecker,
        CheckForDuplicateCookies
    }
}
