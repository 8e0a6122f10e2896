/*
 * Certificate policy that accepts a server certificate only when the reported problem code is
 * zero.
 */
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace Selvivik.Common.Helper
{
    public class AcceptAllCertificatePolicy : ICertificatePolicy
    {
        public bool CheckValidationResult(ServicePoint srvPoint, X509Certificate certificate,
            WebRequest request, int certificateProblem)
        { return certificateProblem == 0; }
    }
}
