using System.Collections.Concurrent;

namespace Selvivik.Entities
{
    /// <summary>
    /// A BI user's session token, kept per user name.
    /// </summary>
    public class TokenObject
    {
        public string UserName { get; set; }

        public string Token { get; set; }
    }

    /// <summary>
    /// The session tokens of the BI users signed in by this program, one per user name.
    /// </summary>
    public static class TokenManager
    {
        private static readonly ConcurrentDictionary<string, TokenObject> tokens = new ConcurrentDictionary<string, TokenObject>();

        public static TokenObject GetTokenForUser(string userName)
        {
            return tokens.GetOrAdd(userName ?? string.Empty, name => new TokenObject { UserName = name });
        }
    }
}
