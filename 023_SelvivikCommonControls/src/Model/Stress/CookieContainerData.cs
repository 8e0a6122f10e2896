/*
 * Maps integer keys to CookieContainer objects while also carrying one user's id, name, sign-in
 * flag and a separate container.
 */
using System.Collections.Generic;
using System.Net;

namespace Selvivik.CommonControls.Model.Stress
{
    public class CookieContainerData : Dictionary<int, CookieContainer>
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public bool isUserSiggnedin { get; set; }
        public CookieContainer Container { get; set; }
    }
}
