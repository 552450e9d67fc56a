using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    // Crea el canal WCF hacia el servicio pStServicio del servidor de aplicaciones en pStUrlServidor
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string pStUrlServidor, string pStServicio)
        {
            ChannelFactory<T> l_factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(pStUrlServidor + "/" + pStServicio));
            // This has to come before CreateChannel, which builds the channel from the contract as
            // it stands then.
            SerializadorConTiposConocidos.Aplicar(l_factory.Endpoint.Contract);
            Channel = l_factory.CreateChannel();
        }
    }
}
