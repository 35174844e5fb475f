namespace KactusDiscovery
{
    using System.ServiceModel;

    // Canal WCF (net.tcp) hacia el servidor de aplicaciones
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            // The endpoint path is typeof(T).Name, and SecurityMode.None sends calls without
            // authentication or encryption.
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
        }
    }
}
