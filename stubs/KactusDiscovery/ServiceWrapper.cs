// Reemplazo de KactusDiscovery.ServiceWrapper<T>, del ensamblado propio de Kactus que no se puede obtener:
// abre un canal WCF real (net.tcp, sin seguridad) hacia net.tcp://{host}:{puerto}/{nombre del contrato}.
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Crea el canal hacia el servidor de aplicaciones
        /// </summary>
        /// <param name="pHost">Nombre del servidor</param>
        /// <param name="pPuerto">Puerto del servidor</param>
        public ServiceWrapper(string pHost, string pPuerto)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + pHost + ":" + pPuerto + "/" + typeof(T).Name));
            KnownTypesBehavior.Apply(factory.Endpoint);
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
