using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        #region Declaración de variables
        private readonly T channel;
        #endregion
        #region ServiceWrapper(string valueA, string valueB)
        // valueA: máquina del servidor de aplicaciones, valueB: su puerto TCP
        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
            channel = factory.CreateChannel();
        }
        #endregion
        #region Channel
        public T Channel
        {
            get { return channel; }
        }
        #endregion
    }
}
