namespace KactusDiscovery
{
    using System.ServiceModel;

    /// <summary>
    /// Opens a WCF client channel of contract T to the application server at host valueA, TCP port valueB.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            // The contract requires a session, which net.tcp carries; no transport security.
            var binding = new NetTcpBinding(SecurityMode.None);
            var factory = new ChannelFactory<T>(binding, new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/"));
            Channel = factory.CreateChannel();
        }
    }
}
