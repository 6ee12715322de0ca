/*
 * Data contracts and a WCF client proxy for the collaboration service. FileData carries a guqi
 * value, a file name and a whole file's bytes. FileDataNew adds an Offset and the total
 * FileLength, so one file can be sent as consecutive pieces. CollabServiceClient implements
 * ICollabService by handing each call straight to the channel that ClientBase builds from its
 * endpoint, so any behavior added to that endpoint before the first call shapes every request.
 */
namespace FTP_Client.CollabServiceReference {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute()]
    public partial class FileData {
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string guqi { get; set; }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string FileName { get; set; }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] FileContent { get; set; }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute()]
    public partial class FileDataNew : global::FTP_Client.CollabServiceReference.FileData {
        
        /// <summary>
        /// Byte position in the whole file where this piece's FileContent begins; Program sends 0
        /// first, then adds each piece's length.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public long Offset { get; set; }
        
        /// <summary>
        /// Total size of the file, sent unchanged with every piece so the receiver can tell when
        /// the last piece has arrived.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public long FileLength { get; set; }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class CollabServiceClient : global::System.ServiceModel.ClientBase<global::FTP_Client.CollabServiceReference.ICollabService>, global::FTP_Client.CollabServiceReference.ICollabService {
        
        /// <summary>
        /// Takes the endpoint address and binding from the application's configuration file.
        /// </summary>
        public CollabServiceClient() {
        }
        
        /// <summary>
        /// The service answers twice: a status string as the return value and a URL through the out
        /// parameter.
        /// </summary>
        public string UploadFile(out string url, global::FTP_Client.CollabServiceReference.FileData fileToUpload) {
            return base.Channel.UploadFile(out url, fileToUpload);
        }
        
        public bool FileExists(string guqi, string fileName) {
            return base.Channel.FileExists(guqi, fileName);
        }
        
        public string UploadFileWithProgress(out string url, global::FTP_Client.CollabServiceReference.FileDataNew fileToUpload) {
            return base.Channel.UploadFileWithProgress(out url, fileToUpload);
        }
        
        public string TestCreateFile() {
            return base.Channel.TestCreateFile();
        }
    }
}
