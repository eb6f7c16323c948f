using System;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
namespace KactusDiscovery
{
    /// <summary>
    /// Builds the WCF channel to the application server: servidor is its host name and puerto its
    /// port, and the contract T is served at net.tcp://servidor:puerto/T.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto)
        {
            var binding = new NetTcpBinding(SecurityMode.None);
            var address = new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + typeof(T).Name);
            try
            {
                Channel = new ChannelFactory<T>(binding, address).CreateChannel();
            }
            catch (SocketException exc)
            {
                Channel = (T)new CanalSinConexion(exc).GetTransparentProxy();
            }
        }

        /// <summary>
        /// Mono connects while it creates a net.tcp channel, where .NET Framework connects at the
        /// first call. When the server refuses the connection this channel keeps the .NET behaviour:
        /// every call fails with EndpointNotFoundException, and the channel is faulted, so it is
        /// aborted rather than closed.
        /// </summary>
        class CanalSinConexion : RealProxy, IRemotingTypeInfo
        {
            readonly SocketException causa;

            public CanalSinConexion(SocketException causa) : base(typeof(T))
            {
                this.causa = causa;
            }

            public string TypeName { get; set; }

            public bool CanCastTo(Type fromType, object o)
            {
                return fromType.IsAssignableFrom(typeof(T)) || fromType.IsAssignableFrom(typeof(IClientChannel));
            }

            public override IMessage Invoke(IMessage msg)
            {
                var llamada = (IMethodCallMessage)msg;
                if (llamada.MethodName == "get_State")
                    return new ReturnMessage(CommunicationState.Faulted, null, 0, null, llamada);
                if (llamada.MethodName == "Abort")
                    return new ReturnMessage(null, null, 0, null, llamada);
                return new ReturnMessage(new EndpointNotFoundException(causa.Message, causa), llamada);
            }
        }
    }
}
