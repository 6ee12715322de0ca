using System.ServiceModel.Channels;
using Xunit;

namespace FTP_Client.Tests
{
    public class RuleTests
    {
        [Fact]
        public void DecryptStringAnswersWithAMessageOnInputThatIsNotItsCiphertext()
        {
            string answer = Common.DecryptString("not base64!");

            Assert.False(string.IsNullOrEmpty(answer));
            Assert.Single(answer.Split(';'));
        }

        [Fact]
        public void StripSpecialCharsReplacesEachListedCharacterOnly()
        {
            Assert.Equal("a_b_c_________-1.txt", Common.StripSpecialChars("a b#c$%*&~@^!'-1.txt"));
        }

        [Theory]
        [InlineData("Bearer earlier", "Bearer earlier")]
        [InlineData(null, "Bearer session")]
        public void InspectorAddsTheTokenOnlyWhereNoAuthorizationHeaderIs(string present, string expected)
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
        public void InspectorGivesAMessageWithoutHttpPropertyOneWithTheToken()
        {
            Message request = Message.CreateMessage(MessageVersion.Soap11, "action");

            new ExtendedClientMessageInspector("Bearer session").BeforeSendRequest(ref request, null);

            HttpRequestMessageProperty http = (HttpRequestMessageProperty)request.Properties[HttpRequestMessageProperty.Name];
            Assert.Equal("Bearer session", http.Headers["Authorization"]);
        }
    }
}
