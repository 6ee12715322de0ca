/*
 * Fetches an OAuth bearer token with the client-credentials grant. GetSession decrypts the
 * SentryInfo setting into scope, client id and secret, form-encodes them through
 * CreateHttpRequestData, posts them to AuthURL and reads access_token from the JSON reply into
 * AccessToken. The result is returned as "Bearer <token>", and smMSG reports the outcome. Both
 * settings are read once, by the static initializer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Web;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Security.Cryptography;

namespace FTP_Client
{
    class WebServiceHelper
    {
        [DataContract]
        public class AccessToken
        {
            [DataMember(Name = "access_token")]
            public string Token { get; set; }
        }

        private static string authURL = Properties.Settings.Default.AuthURL;
        private static string sentryInfo = Properties.Settings.Default.SentryInfo;

        public static string GetSession(out string smMSG, string uId = "", string passwrd = "")
        {
            char[] delimiterChars = { ';' };
            HttpWebResponse objResponse = null;
            // DecryptString catches its own failures and returns the message; such text without
            // exactly two semicolons fails the split check below and yields ERROR.
            string inValue = Common.DecryptString(sentryInfo);
            try
            {
                // The decrypted text must hold three ';'-separated fields in the order scope,
                // client id, secret: "s;c;k" sends scope=s, client_id=c, client_secret=k, each
                // trimmed.
                string[] inArray = inValue.Split(delimiterChars);
                if (inArray.Length != 3)
                {
                    smMSG = "ERROR";
                    return "";
                }
                Dictionary<string, string> dicPostData = new Dictionary<string, string>();
                dicPostData.Add("grant_type", "client_credentials");
                dicPostData.Add("client_id", inArray[1].Trim());
                dicPostData.Add("client_secret", inArray[2].Trim());
                dicPostData.Add("scope", inArray[0].Trim());
                byte[] postData = CreateHttpRequestData(dicPostData);

                HttpWebRequest oWReq = (HttpWebRequest)HttpWebRequest.Create(authURL);
                oWReq.Method = "POST";
                oWReq.KeepAlive = true;
                oWReq.ContentType = "application/x-www-form-urlencoded";
                // ContentLength must equal the number of bytes written below, or the request
                // fails.
                oWReq.ContentLength = postData.Length;
                // 200000 ms is 200 seconds to wait for the response; with redirects off, a
                // redirect reply is not followed.
                oWReq.Timeout = 200000;
                oWReq.AllowAutoRedirect = false;

                using (Stream requestStream = oWReq.GetRequestStream())
                    requestStream.Write(postData, 0, postData.Length);

                // An error status such as 401 or 500 throws WebException, which the catch below
                // handles.
                objResponse = (HttpWebResponse)oWReq.GetResponse();
                string strToken = "";

                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(AccessToken));
                AccessToken token = (AccessToken)ser.ReadObject(objResponse.GetResponseStream());
                // A missing access_token leaves Token null, which throws here and lands in the
                // catch; a blank one leads to ERROR.
                if (token.Token.Trim() != string.Empty)
                    strToken = "Bearer " + token.Token;

                if (strToken != "")
                    smMSG = "SUCCESS";
                else
                    smMSG = "ERROR";
                objResponse.Close();
                return strToken;
            }
            catch (Exception ex)
            {
                if (objResponse != null)
                    objResponse.Close();
                // Callers tell outcomes apart by smMSG: SUCCESS comes with the bearer string,
                // ERROR with an empty string, and an empty smMSG with the exception text.
                smMSG = string.Empty;
                return ex.Message;
            }
        }

        /// <summary>
        /// Joins pairs as key=value&amp;key=value in dictionary enumeration order; values are
        /// URL-encoded.
        /// </summary>
        private static byte[] CreateHttpRequestData(Dictionary<string, string> dic)
        {
            try
            {
                StringBuilder val = new StringBuilder();
                foreach (string s in dic.Keys)
                {
                    val.Append(s);
                    val.Append('=');
                    // Only values are URL-encoded; keys go in raw. A space becomes '+', so a scope
                    // of "a b" is sent as scope=a+b.
                    val.Append(HttpUtility.UrlEncode(dic[s]));
                    val.Append('&');
                }
                // Drops the trailing '&'. An empty dictionary leaves length 0, so Remove(-1, 1)
                // throws ArgumentOutOfRangeException, which is rethrown unchanged.
                val.Remove(val.Length - 1, 1);
                UTF8Encoding encoding = new UTF8Encoding();
                if (val.ToString() == "" || val.ToString() == null)
                    return encoding.GetBytes("");
                else
                    return encoding.GetBytes(val.ToString());
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static bool ValidateRemoteCertificate(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors policyErrors)
        {
            // Uses the same rule as the inspector's check: true only when the handshake reports no
            // SSL policy errors.
            return policyErrors == SslPolicyErrors.None;
        }
    }
}
