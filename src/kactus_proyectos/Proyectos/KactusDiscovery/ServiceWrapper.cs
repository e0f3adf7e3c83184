using System.ServiceModel;

namespace KactusDiscovery
{
    // Canal WCF hacia el servicio pStServicio del servidor de aplicaciones pStServidor (host:puerto)
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string pStServidor, string pStServicio)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), "net.tcp://" + pStServidor + "/" + pStServicio);
            Channel = factory.CreateChannel();
        }
    }
}
