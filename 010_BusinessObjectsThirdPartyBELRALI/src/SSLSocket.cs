/*
 * Runs an SSL session over a .NET Socket that is already open. Connect or accept must be called
 * once to create the native session and finish the handshake; until then Receive and Send throw
 * NO_RESOURCES. Receive and Send pin the managed buffer and pass its address to the native read
 * and write calls. Close shuts the socket and frees the session.
 */
using BusinessObjects.ThirdParty.OMG.CORBA;
using System.Net.Sockets;
using BusinessObjects.ThirdParty.BELRALIN.FSSL;
using System.Net;
namespace BusinessObjects.ThirdParty.BELRALIN.FSSL.rsa
{
	public class SSLSocket: ISSLSocket
	{
		unsafe private void * m_ctx;
		unsafe private void * m_ssl;
		private Socket m_socket;
		private TrustDecider m_decider;
		/// <summary>
		/// Only stores the references; connect or accept creates the native session later.
		/// </summary>
		unsafe public SSLSocket(Socket socket, ssl_ctx_st * ctx, TrustDecider decider)
		{
			m_ctx = ctx;
			m_socket = socket;
			m_decider = decider;
		}
		virtual unsafe public void  connect()
		{
			// The lock keeps two handshakes on the same object from running at once.
			lock (this)
			{
				if (m_ctx == null)
					throw new NO_RESOURCES();
				ThreadContext context = ThreadContext.instance();
				// The decider is published on the per-thread context for the length of the
				// handshake, and cleared once it ends normally.
				context.setTrustDecider(m_decider);
				ssl_st * ssl = (ssl_st *) Module1.ge(m_ctx);
				if (ssl == null)
					throw new InternalError();
				// The native session is bound to the socket's raw OS handle, narrowed to int.
				int sockfd = (int) m_socket.Handle;
				Module1.SSL_set_fd(ssl, sockfd);
				Module1.SSL_set_connect_state(ssl);
				bool done = false;
				while (!done)
				{
					// Codes 2 and 3 make the loop retry the handshake; codes 1 and 5 free the session
					// and raise NO_PERMISSION; any other code ends the loop.
					int err = Module1.SSL_connect(ssl);
					switch (Module1.SSL_get_error(ssl, err))
					{
						case 1: 
						case 5: 
							if (ssl != null)
								Module1.SSL_free(ssl);
							throw new NO_PERMISSION();
						
						case 2: 
						case 3: 
							break;
						
						default: 
							done = true;
							break;
					}
				}
				
				context.setTrustDecider(null);
				// The session is stored only after the loop, so Receive and Send stay unusable
				// until the handshake has finished.
				m_ssl = ssl;
			}
		}
		/// <summary>
		/// Same steps as connect, but puts the session in server mode and drives SSL_accept.
		/// </summary>
		virtual unsafe public void  accept()
		{
			lock (this)
			{
				if (m_ctx == null)
					throw new NO_RESOURCES();
				ThreadContext context = ThreadContext.instance();
				context.setTrustDecider(m_decider);
				ssl_st * ssl = (ssl_st *) Module1.ge(m_ctx);
				if (ssl == null)
					throw new InternalError();
				int sockfd = (int) m_socket.Handle;
				Module1.SSL_set_fd(ssl, sockfd);
				Module1.SSL_set_accept_state(ssl);
				bool done = false;
				while (!done)
				{
					int err = Module1.SSL_accept(ssl);
					switch (Module1.SSL_get_error(ssl, err))
					{
						case 1: 
						case 5: 
							if (ssl != null)
								Module1.SSL_free(ssl);
							throw new NO_PERMISSION();
						
						case 2: 
						case 3: 
							break;
						
						default: 
							done = true;
							break;
					}
				}
				
				context.setTrustDecider(null);
				m_ssl = ssl;
			}
		}
	    unsafe public virtual int Receive(byte[] buffer, int offset, int size, SocketFlags socketFlags)
		{
			if (m_ssl == null)
				throw new NO_RESOURCES();
			System.Runtime.InteropServices.GCHandle gcHandle = new System.Runtime.InteropServices.GCHandle();
			// Pinning stops the garbage collector from moving the array while native code writes
			// into it. The pointer starts at offset, so with offset 4 and size 10 the bytes land
			// in buffer[4..13].
			gcHandle = System.Runtime.InteropServices.GCHandle.Alloc(buffer, System.Runtime.InteropServices.GCHandleType.Pinned);
			System.IntPtr pBuffer = new System.IntPtr();
			pBuffer = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(buffer, offset);
			// Returns the native read result unchanged; socketFlags is not used.
			int result = Module1.SSL_read((ssl_st *) m_ssl, (sbyte *) (void *) pBuffer, size);
			if (gcHandle.IsAllocated)
				gcHandle.Free();
			return result;
		}
        unsafe public virtual int Send(byte[] buffer, int offset, int size, SocketFlags socketFlags)
		{
			if (m_ssl == null)
				throw new NO_RESOURCES();
			System.Runtime.InteropServices.GCHandle gcHandle = new System.Runtime.InteropServices.GCHandle();
			// Pinned for the same reason as in Receive; the native write reads size bytes starting
			// at buffer[offset].
			gcHandle = System.Runtime.InteropServices.GCHandle.Alloc(buffer, System.Runtime.InteropServices.GCHandleType.Pinned);
			System.IntPtr pBuffer = new System.IntPtr();
			pBuffer = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(buffer, offset);
			int result = Module1.SSL_write((ssl_st *) m_ssl, (sbyte *) (void *) pBuffer, size);
			if (gcHandle.IsAllocated)
				gcHandle.Free();
			return result;
		}
        /// <summary>
        /// Closes the managed socket, then frees the session. Resetting m_ssl keeps a second Close
        /// from freeing it again and makes Receive and Send throw NO_RESOURCES.
        /// </summary>
        unsafe public virtual void  Close()
		{
			m_socket.Close();
			ssl_st * ssl = (ssl_st *) m_ssl;
			if (ssl != null)
			{
				Module1.SSL_free(ssl);
				m_ssl = (void *) 0;
			}
		}
		virtual public EndPoint RemoteEndPoint
		{
			get
			{
				return m_socket.RemoteEndPoint;
			}
			
		}
		virtual public EndPoint LocalEndPoint
		{
			get
			{
				return m_socket.LocalEndPoint;
			}
			
		}
		virtual unsafe public Certificate[] getPeerCertificateChain()
		{
            // Returns null if there is no peer chain. Otherwise each entry is wrapped around its
            // native handle, and a null entry throws InternalError.
            if (Module1.SSL_get_peer_cert_chain((ssl_st*)m_ssl) != null)
            {
                int i;
                int linkCount = Module1.SSL_get_peer_cert_chain_count((ssl_st*)m_ssl);
                Certificate[] certChain = new Certificate[linkCount];
                for (i = 0; i < linkCount; i++)
                {
                    void* cert = (void*)Module1.SSL_get_peer_cert_chain_item((ssl_st*)m_ssl, i);
                    if (cert == null)
                        throw new InternalError();
                    certChain[i] = new RSA_Certificate_impl(cert);
                }
                return certChain;
            }
            return null;
		}
		virtual public int getPeerCipher()
		{
			// Always 0; no cipher is read from the session.
			return 0;
		}
		virtual public void  SetSocketOption(SocketOptionLevel optionLevel, SocketOptionName optionName, int optionValue)
		{
			m_socket.SetSocketOption(optionLevel, optionName, optionValue);
		}
		private void Dispose()
		{
			System.GC.SuppressFinalize(this);
		}
	}
}
