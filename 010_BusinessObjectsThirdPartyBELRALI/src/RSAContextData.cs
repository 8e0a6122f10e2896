/*
 * Holds one SSL context per id and builds SSLSocket objects on it for outgoing and incoming
 * connections. The native pointer ctx_ and the decider are read under the instance lock. Once
 * destroy frees the context and nulls the pointer, destroyed reports true and connect and accept
 * throw NO_RESOURCES.
 */
using BusinessObjects.ThirdParty.BELRALIN.FSSL;
using BusinessObjects.ThirdParty.OMG.CORBA;
using System.Net.Sockets;
namespace BusinessObjects.ThirdParty.BELRALIN.FSSL.rsa
{
	public class RSAContextData: ContextData
	{
		private Logger m_logger;
		unsafe private void * ctx_;
		private int m_id;
		private TrustDecider m_decider;
		/// <summary>
		/// Keeps only the id, decider and logger. The chain, key, passphrase and cipher arguments
		/// are not stored.
		/// </summary>
		public RSAContextData(int id, Certificate[] chain, byte[] private_key, byte[] passphrase, TrustDecider decider, int[] ciphers, Logger logger) { m_id = id; m_decider = decider; m_logger = logger; }
		/// <summary>
		/// Leaves m_decider null, so connect and accept on this object throw NO_RESOURCES.
		/// </summary>
		public RSAContextData(int id, int[] ciphers, Logger logger) { m_id = id; m_logger = logger; }
		virtual public int id()
		{
			return m_id;
		}
		/// <summary>
		/// Builds the socket wrapper and runs the client handshake while holding the lock, so
		/// destroy cannot free the context in the middle of it.
		/// </summary>
		unsafe virtual public ISSLSocket connect(Socket socket)
		{
			lock (this)
			{
				TrustDecider decider = m_decider;
				ssl_ctx_st * ctx = (ssl_ctx_st *) ctx_;
				if (ctx == null || decider == null)
					throw new NO_RESOURCES();
				ISSLSocket sslSocket = new SSLSocket(socket, ctx, decider);
				sslSocket.connect();
				return sslSocket;
			}
		}
		unsafe virtual public ISSLSocket accept(Socket socket)
		{
			lock (this)
			{
				TrustDecider decider = m_decider;
				ssl_ctx_st * ctx = (ssl_ctx_st *) ctx_;
				if (ctx == null || decider == null)
					throw new NO_RESOURCES();
				ISSLSocket sslSocket = new SSLSocket(socket, ctx, decider);
				sslSocket.accept();
				return sslSocket;
			}
		}
		virtual public Logger logger()
		{
			return m_logger;
		}
		unsafe virtual public void  destroy()
		{
			lock (this)
			{
				void * ctx = ctx_;
				if (ctx != null)
				{
					Module1.SSL_CTX_free((ssl_ctx_st *) ctx);
					ctx_ = (void *) 0;
				}
			}
		}
		unsafe virtual public bool destroyed()
		{
			lock (this)
			{
				return ctx_ == null;
			}
		}
		private void Dispose()
		{
			System.GC.SuppressFinalize(this);
		}
	}
}
