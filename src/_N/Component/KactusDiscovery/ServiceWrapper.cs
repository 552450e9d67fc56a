using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    // Crea el canal WCF hacia el servicio valueB del servidor de aplicaciones valueA
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> l_factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(valueA + "/" + valueB));
            SerializadorConTiposConocidos.Aplicar(l_factory.Endpoint.Contract);
            Channel = l_factory.CreateChannel();
        }
    }
}
