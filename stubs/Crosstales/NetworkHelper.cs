// Stand-in for Crosstales Common's NetworkHelper (plain stand-in: the certificate check accepts a
// certificate without policy errors).
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Crosstales.Common.Util
{
    public static class NetworkHelper
    {
        public static bool RemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
            => sslPolicyErrors == SslPolicyErrors.None;
    }
}
