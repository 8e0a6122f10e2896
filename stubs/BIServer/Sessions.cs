// Stand-in BI server (not a real BI server): the sessions it has opened, kept in memory by token.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace BIServer
{
    public sealed class Session
    {
        public string Token { get; set; }
        public User User { get; set; }
        public string Tool { get; set; }
        /// <summary>What a tool keeps with its session (report instances, prompt answers …).</summary>
        public ConcurrentDictionary<string, object> Data { get; } = new ConcurrentDictionary<string, object>();
    }

    public sealed class Sessions
    {
        private readonly ConcurrentDictionary<string, Session> open = new ConcurrentDictionary<string, Session>();

        public Session Open(User user, string tool)
        {
            var session = new Session { Token = Guid.NewGuid().ToString("N"), User = user, Tool = tool };
            open[session.Token] = session;
            return session;
        }

        /// <summary>The session of a token, or null when it was never opened or is closed.</summary>
        public Session Find(string token)
        {
            Session session = null;
            return token != null && open.TryGetValue(token, out session) ? session : null;
        }

        public bool Close(string token) => token != null && open.TryRemove(token, out _);
    }
}
