namespace Quadato.FileServer.Client.EFileService
{
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="EFileService.IFileService", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IFileService
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileService/CopyOneDirectory", ReplyAction="http://tempuri.org/IFileService/CopyOneDirectoryResponse")]
        long CopyOneDirectory(string to, string from, bool fOverwrite);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileService/CopyOneFile", ReplyAction="http://tempuri.org/IFileService/CopyOneFileResponse")]
        long CopyOneFile(string to, string from, bool fOverwrite);
    }
}
