// Stand-in for the Power BI sign-in service (an OAuth 2 authority; not a real sign-in service). An
// authority is <server>/login/<tenant>/, any tenant name; the users are those of the users file.
//   POST …/oauth2/token      grant_type=password (username, password, client_id, resource) or
//                            grant_type=authorization_code (code): the token answer, its access
//                            token a session of the server that the Power BI handler accepts.
//   POST …/oauth2/authorize  response_type=code with username, password and redirect_uri: a
//                            redirect to redirect_uri?code=<code>, the code good for one token.
// A wrong user or password gets 400 with the OAuth error invalid_grant and its description.
using System;
using System.Collections.Concurrent;

namespace BIServer
{
    public sealed class SignIn : IToolHandler
    {
        public const string Tool = "PowerBI";
        private const int LifetimeSeconds = 3600;
        private readonly ConcurrentDictionary<string, Session> codes = new ConcurrentDictionary<string, Session>();

        public bool TryHandle(Exchange exchange)
        {
            string[] parts = exchange.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 4 || parts[0] != "login" || parts[2] != "oauth2" || exchange.Method != "POST")
                return false;
            if (parts[3] == "token")
                Token(exchange);
            else if (parts[3] == "authorize")
                Authorize(exchange);
            else
                return false;
            return true;
        }

        private void Token(Exchange exchange)
        {
            Session session = null;
            switch (exchange.Field("grant_type"))
            {
                case "password":
                    User user = exchange.Content.Authenticate(exchange.Field("username"), exchange.Field("password"));
                    if (user == null)
                    {
                        Refuse(exchange, "invalid_grant", "The user name or password is incorrect for " + exchange.Field("username") + ".");
                        return;
                    }
                    session = Open(exchange, user);
                    break;
                case "authorization_code":
                    if (exchange.Field("code") == null || !codes.TryRemove(exchange.Field("code"), out session))
                    {
                        Refuse(exchange, "invalid_grant", "The authorization code is unknown or was used already.");
                        return;
                    }
                    break;
                default:
                    Refuse(exchange, "unsupported_grant_type", "The grant type " + exchange.Field("grant_type") + " is not supported.");
                    return;
            }
            long expiresOn = DateTimeOffset.UtcNow.AddSeconds(LifetimeSeconds).ToUnixTimeSeconds();
            exchange.Json(200, new
            {
                token_type = "Bearer",
                expires_in = LifetimeSeconds.ToString(),
                expires_on = expiresOn.ToString(),
                resource = session.Data.TryGetValue("resource", out object resource) ? resource : "",
                access_token = session.Token,
                refresh_token = Guid.NewGuid().ToString("N"),
            });
        }

        private void Authorize(Exchange exchange)
        {
            User user = exchange.Content.Authenticate(exchange.Field("username"), exchange.Field("password"));
            if (user == null)
            {
                Refuse(exchange, "invalid_grant", "The user name or password is incorrect for " + exchange.Field("username") + ".");
                return;
            }
            string code = Guid.NewGuid().ToString("N");
            codes[code] = Open(exchange, user);
            string redirect = exchange.Field("redirect_uri") ?? "";
            exchange.SetHeader("Location", redirect + (redirect.Contains("?") ? "&" : "?") + "code=" + code);
            exchange.Text(302, "text/plain", "");
        }

        private static Session Open(Exchange exchange, User user)
        {
            Session session = exchange.Sessions.Open(user, Tool);
            session.Data["resource"] = exchange.Field("resource") ?? "";
            session.Data["expires"] = DateTime.UtcNow.AddSeconds(LifetimeSeconds);
            return session;
        }

        private static void Refuse(Exchange exchange, string error, string description) =>
            exchange.Json(400, new { error, error_description = description, timestamp = DateTime.UtcNow.ToString("u") });

        /// <summary>The signed-in session of a request's bearer token while it has not expired, or null.</summary>
        public static Session Bearer(Exchange exchange)
        {
            string header = exchange.Header("Authorization") ?? "";
            Session session = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? exchange.Sessions.Find(header.Substring(7).Trim()) : null;
            return session != null && session.Tool == Tool && session.Data.TryGetValue("expires", out object expires) && (DateTime)expires > DateTime.UtcNow
                ? session : null;
        }
    }
}
