/*
 * Declares an enum whose only member is Service_Principal.
 */
using System.ComponentModel.Composition;
using System.Security.Policy;

namespace Selvivik.Entities
{
	public enum App_Owns_Auth_Type
	{
		/// <summary>
		/// Implicitly 0, so it is also the enum's default value.
		/// </summary>
		Service_Principal
	}
}
