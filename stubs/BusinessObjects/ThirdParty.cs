// Stand-in for the SAP BusinessObjects SDK's ORB and FSSL layer (BusinessObjects.ThirdParty.*):
// the types the program's FSSL.rsa source builds on. The native SSL library behind Module1 is
// not here, so every native call fails with NO_RESOURCES.
using System.Net;
using System.Net.Sockets;
using BusinessObjects.ThirdParty.OMG.CORBA;

namespace BusinessObjects.ThirdParty.OMG.CORBA
{
    public class SystemException : System.Exception
    {
        public SystemException(string message) : base(message) { }
    }
    public class NO_RESOURCES : SystemException { public NO_RESOURCES() : base("No SSL resources are available.") { } }
    public class NO_PERMISSION : SystemException { public NO_PERMISSION() : base("The SSL handshake was refused.") { } }
}

namespace BusinessObjects.ThirdParty.BELRALIN.CORBA
{
    using BusinessObjects.ThirdParty.BELRALIN.FSSL;

    public abstract class LocalObject
    {
        public abstract byte[] cert_data();
        public abstract bool is_signed_by(Certificate cert);
    }
}

namespace BusinessObjects.ThirdParty.BELRALIN.FSSL
{
    public interface Certificate
    {
        byte[] cert_data();
        bool is_signed_by(Certificate cert);
    }

    public interface TrustDecider { }
    public interface Logger { }

    public class InternalError : SystemException { public InternalError() : base("Internal SSL error.") { } }

    public interface ISSLSocket
    {
        void connect();
        void accept();
        int Receive(byte[] buffer, int offset, int size, SocketFlags socketFlags);
        int Send(byte[] buffer, int offset, int size, SocketFlags socketFlags);
        void Close();
        EndPoint RemoteEndPoint { get; }
        EndPoint LocalEndPoint { get; }
        Certificate[] getPeerCertificateChain();
        int getPeerCipher();
        void SetSocketOption(SocketOptionLevel optionLevel, SocketOptionName optionName, int optionValue);
    }

    public interface ContextData
    {
        int id();
        ISSLSocket connect(Socket socket);
        ISSLSocket accept(Socket socket);
        Logger logger();
        void destroy();
        bool destroyed();
    }

    public interface FSSLImpl
    {
        ContextData createContextData(int id, Certificate[] chain, byte[] private_key, byte[] passphrase, TrustDecider decider, int[] ciphers, Logger logger);
        ContextData createAnonContextData(int id, int[] ciphers, Logger logger);
        Certificate createCertificate(byte[] oct, Logger logger);
    }

    public static class FSSL
    {
        /// <summary>No anonymous cipher is offered here.</summary>
        public static readonly int[] ADH_ciphers = new int[0];
    }

    public class ThreadContext
    {
        [System.ThreadStatic] private static ThreadContext current;
        public static ThreadContext instance() => current ?? (current = new ThreadContext());
        public TrustDecider TrustDecider { get; private set; }
        public void setTrustDecider(TrustDecider decider) { TrustDecider = decider; }
    }

    public struct ssl_ctx_st { }
    public struct ssl_st { }
    public struct evp_pkey_st { }

    /// <summary>The native SSL layer: not present here, so every call fails.</summary>
    public static unsafe class Module1
    {
        /// <summary>
        /// Every native call throws NO_RESOURCES before any pointer argument is touched.
        /// </summary>
        private static NO_RESOURCES Missing() => new NO_RESOURCES();
        public static void* ge(void* ctx) => throw Missing();
        public static void* gc(void* x509) => throw Missing();
        public static int SSLCERT_verify(void* x509, evp_pkey_st* pkey) => throw Missing();
        public static void SSL_set_fd(ssl_st* ssl, int fd) => throw Missing();
        public static void SSL_set_connect_state(ssl_st* ssl) => throw Missing();
        public static void SSL_set_accept_state(ssl_st* ssl) => throw Missing();
        public static int SSL_connect(ssl_st* ssl) => throw Missing();
        public static int SSL_accept(ssl_st* ssl) => throw Missing();
        public static int SSL_get_error(ssl_st* ssl, int ret) => throw Missing();
        public static void SSL_free(ssl_st* ssl) => throw Missing();
        public static int SSL_read(ssl_st* ssl, sbyte* buffer, int size) => throw Missing();
        public static int SSL_write(ssl_st* ssl, sbyte* buffer, int size) => throw Missing();
        public static void* SSL_get_peer_cert_chain(ssl_st* ssl) => throw Missing();
        public static int SSL_get_peer_cert_chain_count(ssl_st* ssl) => throw Missing();
        public static void* SSL_get_peer_cert_chain_item(ssl_st* ssl, int index) => throw Missing();
        public static void SSL_CTX_free(ssl_ctx_st* ctx) => throw Missing();
    }
}
