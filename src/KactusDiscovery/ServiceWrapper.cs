/*
 * Opens a WCF client channel for contract T over net.tcp with transport security, created once in
 * the constructor and handed out unchanged by Channel.
 */
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        #region Declaración de variables
        private readonly T channel;
        #endregion
        #region ServiceWrapper(string pStServidor, string pStPuerto)
        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/" + typeof(T).Name));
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
