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
        /// <param name="pStServidor">Nombre del servidor</param>
        /// <param name="pStPuerto">Puerto del servidor</param>
        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/" + typeof(T).Name));
            KnownTypesBehavior.Apply(factory.Endpoint);
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
