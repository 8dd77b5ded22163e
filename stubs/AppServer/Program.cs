// Stand-in del servidor de aplicaciones Kactus (base de datos y lógica Kactus, que no se reconstruyen):
// aloja ServidorKactus (IKGnRpsutWCF) en net.tcp://localhost:PUERTO/IKGnRpsutWCF, una instancia por sesión.
// Uso: mono AppServer.exe PUERTO
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KGnRpsutBD.ServiceReference;

namespace AppServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Iniciar(int.Parse(args[0]));
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Abre el servicio en el puerto dado, en esta máquina
        /// </summary>
        public static ServiceHost Iniciar(int pPuerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorKactus));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKGnRpsutWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + pPuerto + "/" + typeof(IKGnRpsutWCF).Name);
            KactusDiscovery.KnownTypesBehavior.Apply(endpoint);
            host.Open();
            Console.WriteLine("Escuchando en " + endpoint.Address);
            return host;
        }
    }
}
