/*
 * Pairs an inherited int-keyed dictionary of cookie containers with user sign-in fields and a
 * separate Container property, which is not among the dictionary entries.
 */
using System.Collections.Generic;
using System.Net;
namespace Selvivik.CommonControls.Model.PowerBI
{
    public class CookieContainerData : Dictionary<int, CookieContainer>
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public bool isUserSiggnedin { get; set; }
        public CookieContainer Container { get; set; }
    }
}
