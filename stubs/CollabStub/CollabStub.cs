// Stand-in for the two servers FTP_Client talks to: the OAuth token server (client-credentials
// grant) and the collaboration service behind ICollabService, keeping files in a local folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Web;
using FTP_Client.CollabServiceReference;

namespace CollabStub
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    class CollabStub : ICollabService
    {
        private static readonly HashSet<string> issuedTokens = new HashSet<string>();
        private static string storage, clientId, clientSecret;

        static void Main(string[] args)
        {
            storage = Directory.CreateDirectory(args[0]).FullName;
            clientId = args[1];
            clientSecret = args[2];

            HttpListener tokenListener = new HttpListener();
            tokenListener.Prefixes.Add("http://127.0.0.1:8734/");
            tokenListener.Start();
            ServiceHost host = new ServiceHost(new CollabStub());
            host.AddServiceEndpoint(typeof(ICollabService), new BasicHttpBinding(), "http://127.0.0.1:8733/CollabService.svc");
            host.Open();
            Console.WriteLine("CollabStub listening: token http://127.0.0.1:8734/fss/as/token.oauth2, service http://127.0.0.1:8733/CollabService.svc");
            while (true)
                IssueToken(tokenListener.GetContext());
        }

        private static void IssueToken(HttpListenerContext context)
        {
            string form = new StreamReader(context.Request.InputStream).ReadToEnd();
            var fields = HttpUtility.ParseQueryString(form);
            string body;
            if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/fss/as/token.oauth2" &&
                fields["grant_type"] == "client_credentials" && fields["client_id"] == clientId && fields["client_secret"] == clientSecret)
            {
                string token = Guid.NewGuid().ToString("N");
                lock (issuedTokens)
                    issuedTokens.Add(token);
                body = "{\"access_token\":\"" + token + "\"}";
            }
            else
            {
                context.Response.StatusCode = 401;
                body = "{\"error\":\"invalid_client\"}";
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static void Authorize()
        {
            var http = (HttpRequestMessageProperty)OperationContext.Current.IncomingMessageProperties[HttpRequestMessageProperty.Name];
            string header = http.Headers["Authorization"] ?? "";
            lock (issuedTokens)
                if (!header.StartsWith("Bearer ") || !issuedTokens.Contains(header.Substring(7)))
                    throw new FaultException("Unauthorized: no bearer token issued by this server");
        }

        private static string StoredPath(FileData file)
        {
            return Path.Combine(Directory.CreateDirectory(Path.Combine(storage, file.guqi)).FullName, file.FileName);
        }

        public string TestCreateFile()
        {
            Authorize();
            string path = Path.Combine(storage, "test-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(path, "created " + DateTime.Now.ToString("o"));
            return path;
        }

        public bool FileExists(string guqi, string fileName)
        {
            Authorize();
            return File.Exists(Path.Combine(storage, guqi, fileName));
        }

        public string UploadFile(out string url, FileData fileToUpload)
        {
            Authorize();
            string path = StoredPath(fileToUpload);
            File.WriteAllBytes(path, fileToUpload.FileContent);
            url = new Uri(path).AbsoluteUri;
            return "SUCCESS";
        }

        public string UploadFileWithProgress(out string url, FileDataNew fileToUpload)
        {
            Authorize();
            string path = StoredPath(fileToUpload);
            using (FileStream stream = new FileStream(path, fileToUpload.Offset == 0 ? FileMode.Create : FileMode.OpenOrCreate))
            {
                stream.Position = fileToUpload.Offset;
                stream.Write(fileToUpload.FileContent, 0, fileToUpload.FileContent.Length);
            }
            url = fileToUpload.Offset + fileToUpload.FileContent.Length >= fileToUpload.FileLength ? new Uri(path).AbsoluteUri : null;
            return "SUCCESS";
        }
    }
}
