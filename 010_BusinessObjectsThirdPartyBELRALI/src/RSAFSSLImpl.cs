/*
 * Factory that supplies RSA-backed objects to the FSSL layer: context data with or without
 * credentials, and certificates wrapped from raw bytes.
 */
using BusinessObjects.ThirdParty.BELRALIN.FSSL;
namespace BusinessObjects.ThirdParty.BELRALIN.FSSL.rsa
{
	public class RSAFSSLImpl: global::BusinessObjects.ThirdParty.BELRALIN.FSSL.FSSLImpl
	{
		unsafe private void * lib_ctx;
		virtual public ContextData createContextData(int id, Certificate[] chain, byte[] private_key, byte[] passphrase, TrustDecider decider, int[] ciphers, Logger logger)
		{
			return new RSAContextData(id, chain, private_key, passphrase, decider, ciphers, logger);
		}
		virtual public ContextData createAnonContextData(int id, int[] ciphers, Logger logger)
		{
			return new RSAContextData(id, ciphers, logger);
		}
		/// <summary>
		/// The logger is not passed on, and the certificate keeps only the bytes, with no native
		/// handle.
		/// </summary>
		virtual public Certificate createCertificate(byte[] oct, Logger logger)
		{
			return new RSA_Certificate_impl(oct);
		}
	}
}
