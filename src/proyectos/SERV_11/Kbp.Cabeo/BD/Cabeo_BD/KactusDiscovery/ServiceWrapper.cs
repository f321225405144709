/*
 * Wraps a WCF client proxy for contract T over net.tcp with security off; the constructor builds
 * it from server and port and exposes it in the public Channel field, without keeping the
 * ChannelFactory.
 */
using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    //---------------------------------------------------------
    //Canal WCF hacia el servidor de aplicaciones de Kactus:
    //net.tcp://{servidor}:{puerto}/{nombre del contrato}
    //---------------------------------------------------------
    public class ServiceWrapper<T>
    {
        public T Channel;

        public ServiceWrapper(String servidor, String puerto)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                                                new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
        }
    }
}
