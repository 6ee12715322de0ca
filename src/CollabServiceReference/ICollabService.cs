/*
 * Declares the collaboration service contract that a WCF client proxy implements: four
 * request-reply operations, each bound to its own SOAP action and reply action so the server can
 * route it. The two upload operations differ only by payload type, and each returns a string plus
 * a url through an out parameter; FileExists answers a yes/no query.
 */
namespace FTP_Client.CollabServiceReference {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(ConfigurationName="CollabServiceReference.ICollabService")]
    public interface ICollabService {
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICollabService/UploadFile", ReplyAction="http://tempuri.org/ICollabService/UploadFileResponse")]
        string UploadFile(out string url, FileData fileToUpload);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICollabService/FileExists", ReplyAction="http://tempuri.org/ICollabService/FileExistsResponse")]
        bool FileExists(string guqi, string fileName);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICollabService/UploadFileWithProgress", ReplyAction="http://tempuri.org/ICollabService/UploadFileWithProgressResponse")]
        string UploadFileWithProgress(out string url, FileDataNew fileToUpload);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICollabService/TestCreateFile", ReplyAction="http://tempuri.org/ICollabService/TestCreateFileResponse")]
        string TestCreateFile();
    }
}
