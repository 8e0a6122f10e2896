/*
 * Wraps a certificate either as a native handle (as the peer chain supplies it) or as raw bytes.
 * Each constructor fills only one of the two fields, so cert_data is null for handle-based
 * objects.
 */
using BusinessObjects.ThirdParty.BELRALIN.CORBA;
using BusinessObjects.ThirdParty.BELRALIN.FSSL;
namespace BusinessObjects.ThirdParty.BELRALIN.FSSL.rsa
{
	public class RSA_Certificate_impl: LocalObject, Certificate
	{
		unsafe private void * m_x509;
		private byte[] m_data;
		unsafe internal RSA_Certificate_impl(void * x509) { m_x509 = x509; }
		public RSA_Certificate_impl(byte[] data) { m_data = data; }
		public override byte[] cert_data()
		{
			return m_data;
		}
		/// <summary>
		/// The cast throws InvalidCastException for any other Certificate type. A null key, or a
		/// zero result from SSLCERT_verify, gives false.
		/// </summary>
		public override unsafe bool is_signed_by(Certificate cert)
		{
			evp_pkey_st * pkey = (evp_pkey_st *) Module1.gc(((RSA_Certificate_impl)cert)._OB_getX509());
			if (pkey == null)
				return false;
			if (Module1.SSLCERT_verify(m_x509, pkey) == 0)
				return false;
			return true;
		}
		unsafe internal void * _OB_getX509()
		{
			return m_x509;
		}
		public void Dispose()
		{
			System.GC.SuppressFinalize(this);
		}

	}
}
