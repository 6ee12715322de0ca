/*
 * Installs, on the client side of a WCF endpoint, an ExtendedClientMessageInspector built from the
 * session string returned by sign-in, so every outgoing request of that endpoint passes through
 * it. The inspector tests show that this string is used as the Authorization header value. The
 * other hooks leave the endpoint unchanged.
 */
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
namespace FTP_Client
{
    public class ExtendedEndpointBehavior : IEndpointBehavior
    {
        private string m_session;

        public ExtendedEndpointBehavior(string smSession)
        {
            m_session = smSession;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(new ExtendedClientMessageInspector(m_session));
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
