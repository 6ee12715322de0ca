/*
 * Command-line client for the collaboration service. Main checks the command and its argument
 * count, then signs in through WebServiceHelper to get a session string. It attaches that string
 * to a CollabServiceClient through ExtendedEndpointBehavior, makes one call and prints the answer.
 * An upload sends either the whole file in one call or, through UploadWithProgress, a series of
 * CHUNK_SIZE pieces. The exit code is 0 whenever the call returns, whatever it answers, and 1
 * after bad usage, a failed sign-in or any exception, whose message is printed.
 */
using System;
using System.IO;
using FTP_Client.CollabServiceReference;
namespace FTP_Client
{
    class Program
    {
        // Small enough that a chunk, base64-encoded, stays under the default message size limit.
        private const int CHUNK_SIZE = 32768;

        static int Main(string[] args)
        {
            string command = args.Length > 0 ? args[0] : "";
            // Accepts only "test" on its own, or exists/upload/upload-progress followed by exactly
            // two more arguments; for example "upload g" prints the usage line and exits with 1.
            if (!(command == "test" && args.Length == 1 ||
                  (command == "exists" || command == "upload" || command == "upload-progress") && args.Length == 3))
            {
                Console.WriteLine("usage: FTP_Client.exe test | exists <guqi> <fileName> | upload <guqi> <path> | upload-progress <guqi> <path>");
                return 1;
            }

            string smMSG;
            string session = WebServiceHelper.GetSession(out smMSG);
            if (smMSG != "SUCCESS")
            {
                // On failure the message is in smMSG ("ERROR") or, after an exception, in session.
                Console.WriteLine("Sign-in failed: " + smMSG + session);
                return 1;
            }

            CollabServiceClient client = new CollabServiceClient();
            // This must happen before the first call, because the channel factory applies endpoint
            // behaviors when it opens.
            client.Endpoint.Behaviors.Add(new ExtendedEndpointBehavior(session));
            try
            {
                string url;
                if (command == "test")
                {
                    Console.WriteLine(client.TestCreateFile());
                    return 0;
                }
                if (command == "exists")
                {
                    // The name is stripped the same way as in an upload, so this asks about the
                    // name that uploading that file would store.
                    Console.WriteLine(client.FileExists(args[1], Common.StripSpecialChars(args[2])));
                    return 0;
                }
                // Only the last part of the path is sent as the name, and the whole file is read
                // into memory; a missing file throws here and ends in the catch below.
                string fileName = Common.StripSpecialChars(Path.GetFileName(args[2]));
                byte[] content = File.ReadAllBytes(args[2]);
                if (command == "upload")
                    Console.WriteLine(client.UploadFile(out url, new FileData { guqi = args[1], FileName = fileName, FileContent = content }));
                else
                    Console.WriteLine(UploadWithProgress(client, args[1], fileName, content, out url));
                // For a piece-by-piece upload, this is the URL returned by the last call.
                Console.WriteLine(url);
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// Each call sends a FileDataNew with the running offset and the total length, and the loop
        /// stops at the first answer other than SUCCESS or once every byte has been sent. An empty
        /// file still gets one call with a zero-length piece, and the progress line shows 100%.
        /// </summary>
        private static string UploadWithProgress(CollabServiceClient client, string guqi, string fileName, byte[] content, out string url)
        {
            string answer;
            long offset = 0;
            do
            {
                FileDataNew chunk = new FileDataNew { guqi = guqi, FileName = fileName, Offset = offset, FileLength = content.Length };
                chunk.FileContent = new byte[Math.Min(CHUNK_SIZE, content.Length - offset)];
                Array.Copy(content, offset, chunk.FileContent, 0, chunk.FileContent.Length);
                answer = client.UploadFileWithProgress(out url, chunk);
                offset += chunk.FileContent.Length;
                // Integer percentage of the bytes sent so far: for 100000 bytes, the lines are
                // 3276800/100000 = 32, then 65, 98 and 100.
                Console.WriteLine((content.Length == 0 ? 100 : offset * 100 / content.Length) + "%");
            } while (answer == "SUCCESS" && offset < content.Length);
            // Returns the last answer; url holds whatever that same call returned.
            return answer;
        }
    }
}
