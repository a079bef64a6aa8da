using System.ServiceModel;
namespace ValreviaDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        /// <summary>
        /// Opens a channel to the application server at host valueA and TCP port valueB; net.tcp
        /// carries the session that the service contract requires.
        /// </summary>
        public ServiceWrapper(string valueA, string valueB)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/");
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
