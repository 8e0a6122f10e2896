/*
 * Authentication codes are explicit and skip 2, so casting 2 gives no named member.
 */
namespace Selvivik.Entities
{
    public enum AuthenticationTypes
    {
        None = 0,
        Secure = 1,
        SecureSocketsLayer = 3,
        Ssl3 = 4
    }
}
