namespace Quadato.FileServer.Client.EFileService
{
    using System.Diagnostics;
    using System.ServiceModel;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class FileServiceClient : System.ServiceModel.ClientBase<IFileService>, IFileService
    {
        
        public FileServiceClient() : 
                base()
        {
        }
        
        public FileServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        public FileServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public FileServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public FileServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        public long CopyOneDirectory(string to, string from, bool fOverwrite)
        {
            return base.Channel.CopyOneDirectory(to, from, fOverwrite);
        }
        
        public long CopyOneFile(string to, string from, bool fOverwrite)
        {
            return base.Channel.CopyOneFile(to, from, fOverwrite);
        }
    }
}
