/*
 * Unit tests that call ExtendedClientMessageInspector.BeforeSendRequest directly on hand-made SOAP
 * messages. The theory checks that an Authorization header already present on the message's HTTP
 * property is kept, and that a missing one is filled with the inspector's session string. The fact
 * sends two requests through one inspector and checks the process-wide certificate validation
 * callback afterwards.
 */
using System.Net;
using System.ServiceModel.Channels;
using Xunit;

namespace FTP_Client.Tests
{
    // The commands' own calls carry no HTTP property, so CommandTests cover the branch that creates one.
    public class ExtendedClientMessageInspectorTests
    {
        [Theory]
        [InlineData("Bearer earlier", "Bearer earlier")]
        [InlineData(null, "Bearer session")]
        public void AddsTheTokenOnlyWhereNoAuthorizationHeaderIs(string present, string expected)
        {
            Message request = Message.CreateMessage(MessageVersion.Soap11, "action");
            HttpRequestMessageProperty http = new HttpRequestMessageProperty();
            if (present != null)
                http.Headers.Add("Authorization", present);
            request.Properties.Add(HttpRequestMessageProperty.Name, http);

            new ExtendedClientMessageInspector("Bearer session").BeforeSendRequest(ref request, null);

            Assert.Equal(expected, http.Headers["Authorization"]);
        }

        [Fact]
        public void RepeatedRequestsLeaveTheCertificateCallbackRegisteredOnce()
        {
            ExtendedClientMessageInspector inspector = new ExtendedClientMessageInspector("Bearer session");
            for (int i = 0; i < 2; i++)
            {
                Message request = Message.CreateMessage(MessageVersion.Soap11, "action");
                inspector.BeforeSendRequest(ref request, null);
            }

            // GetInvocationList on a null callback would throw, so this also requires the
            // inspector to have set a callback, and to have set exactly one delegate.
            Assert.Single(ServicePointManager.ServerCertificateValidationCallback.GetInvocationList());
        }
    }
}
