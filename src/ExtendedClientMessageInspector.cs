/*
 * Attaches an Authorization header to each outgoing WCF HTTP request and registers a certificate
 * check that accepts a server only when its TLS handshake reports no policy errors. The token is
 * fixed at construction and sent verbatim, with no scheme prefix added here. Replies pass through
 * untouched.
 */
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net;
namespace FTP_Client
{
    public class ExtendedClientMessageInspector : IClientMessageInspector
    {
        private const string OAUTH_HTTP_HEADER = "Authorization";
        private string m_accessToken;

        public ExtendedClientMessageInspector()
        {
            // to indicate no access token
            m_accessToken = "";
        }

        /// <summary>
        /// smSession is stored unchanged and becomes the header value on every request this
        /// inspector handles.
        /// </summary>
        public ExtendedClientMessageInspector(string smSession)
        {
            m_accessToken = smSession;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            object value;
            HttpRequestMessageProperty httpRequest;
            if (request.Properties.TryGetValue(HttpRequestMessageProperty.Name, out value))
            {
                httpRequest = value as HttpRequestMessageProperty;
                // A non-empty Authorization value already on the request is kept; the stored token
                // is written only when that header is absent or empty.
                if (string.IsNullOrEmpty(httpRequest.Headers[OAUTH_HTTP_HEADER]))
                {
                    httpRequest.Headers.Add(OAUTH_HTTP_HEADER, m_accessToken);
                }
            }
            else
            {
                // With no HTTP property on the message yet, one is created and attached so the
                // transport still sends the header.
                httpRequest = new HttpRequestMessageProperty();
                httpRequest.Headers.Add(OAUTH_HTTP_HEADER, m_accessToken);
                request.Properties.Add(HttpRequestMessageProperty.Name, httpRequest);
            }

            // Removed before it is added, so the process-wide delegate list holds it once however
            // many requests are sent.
            ServicePointManager.ServerCertificateValidationCallback -= new RemoteCertificateValidationCallback(ValidateRemoteCertificate);
            ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(ValidateRemoteCertificate);

            // The null correlation state is handed to AfterReceiveReply, which ignores it.
            return null;
        }

        public static bool ValidateRemoteCertificate(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors policyErrors)
        {
            // A name mismatch, chain errors or a missing certificate each make this false, and the
            // TLS handshake fails.
            return policyErrors == SslPolicyErrors.None;
        }
    }
}
