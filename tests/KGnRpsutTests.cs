using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using Xunit;

namespace KGnRpsutBD.Tests
{
    // Cada prueba usa KGnRpsut como el cliente Delphi: Set_Appserver hacia el stand-in en un puerto libre, y luego la llamada
    public class KGnRpsutTests : IDisposable
    {
        private readonly int puerto;
        private ServiceHost host;
        private readonly KGnRpsut server = new KGnRpsut();
        private object ownerData;

        public KGnRpsutTests()
        {
            // Port 0 lets the system choose a free loopback port. The listener is stopped at once
            // so the host can bind that same port.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            puerto = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            host = AppServer.Program.Iniciar(puerto);
            server.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            server.Dispose();
            // The host is aborted, not closed, so teardown does not wait on open sessions.
            host.Abort();
        }

        private object[] Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "KNMPROGR", "E", "ADMIN" }, out dataOut, out error));
            return (object[])dataOut;
        }

        [Fact]
        public void ProgramLogin_EntregaConexionesYPrograma()
        {
            object[] dataOut = Login();
            Assert.Equal("KACTUS", ((object[])((object[])dataOut[0])[0])[0]);
            Assert.Equal("KNMPROGR", dataOut[1]);
            Assert.Equal(6, dataOut.Length);
        }

        [Fact]
        public void ProgramLogin_Rechazado_EntregaError()
        {
            object dataOut;
            string error;
            Assert.Equal(1, server.ProgramLogin(new object[] { "", "E", "ADMIN" }, out dataOut, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void BuscarFechaServidor_EntregaFechaDelServidor()
        {
            // A one-minute margin on each side absorbs the time of the call, since server and test
            // read the same clock.
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void Generic_ConEntradaDBNull()
        {
            object dataOut;
            server.AsignaEmpresa(new object[] { 7 });
            Assert.Equal(0, server.Generic(DBNull.Value, out dataOut));
            object[] arr = (object[])dataOut;
            Assert.Equal("/opt/kactus/", arr[0]);
            Assert.Equal(7, arr[3]);
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            // Nothing is asserted. The test passes when the call returns without throwing.
            server.ActualizarSalidas("KNMPROGR");
        }

        [Fact]
        public void BuscarPathProgramaArreglo_EntregaRuta()
        {
            object dataOut;
            server.BuscarPathProgramaArreglo(new object[] { "KNMPROGR", "E", "ADMIN" }, "P1", "E", "ADMIN", out dataOut);
            // The path joins the base folder, the program code and, when the parameters are not
            // empty, a space and "P1".
            Assert.Equal(new object[] { "/opt/kactus/KNMPROGR P1" }, dataOut);
        }

        [Fact]
        public void GenerarRMT_CuentaLosRegistrosDeLaSesion()
        {
            // The RMT list belongs to the session, and each test opens a new one, so the counts
            // start at 1.
            Assert.Equal(1, server.GenerarRMT(new object[] { "/opt/kactus/KNMPROGR", "Empleados", "KNMPROGR" }));
            Assert.Equal(2, server.GenerarRMT(new object[] { "/opt/kactus/KNMPROGR", "Empleados", "KNMPROGR" }));
        }

        [Fact]
        public void AsignaEmpresa_LaUsaEjecutarSQL()
        {
            object dataOut;
            string error;
            Login();
            server.AsignaEmpresa(new object[] { 420 });
            Assert.Equal(1, server.EjecutarSQL(new object[] { "SELECT ?", new object[] { 1001, "ANA" } }, out dataOut, out error));
            Assert.Equal(new object[] { 1001, "ANA", 420 }, dataOut);
        }

        [Fact]
        public void AS_ApplyUpdates_LuegoAS_GetRecords()
        {
            int errores, recs;
            object param = DBNull.Value;
            object[] filas = { new object[] { 1, "A" }, new object[] { 2, "B" } };
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("dspApply", filas, 0, out errores, ref ownerData));
            Assert.Equal(0, errores);
            Assert.Equal(new object[] { filas[0] }, server.AS_GetRecords("dspApply", 1, out recs, 0, null, ref param, ref ownerData));
            Assert.Equal(1, recs);
            Assert.Equal("", param);
        }

        [Fact]
        public void AS_ApplyUpdates_VencidoYaProcesado_NoReenviaElDelta()
        {
            int errores, recs;
            object param = DBNull.Value;
            Login();
            // The client's private field "com" is read by reflection so its operation timeout can
            // be cut to 200 ms.
            IContextChannel canal = (IContextChannel)typeof(KGnRpsut).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
            canal.OperationTimeout = TimeSpan.FromMilliseconds(200);
            // El servidor registra cada llamada en Console.Out: retenerlo lo demora más que el tiempo de espera
            ManualResetEvent retenido = new ManualResetEvent(false);
            // The event is set only once the lock is held, so after WaitOne the server's logging
            // is blocked for 600 ms, longer than the timeout.
            new Thread(() => { lock (Console.Out) { retenido.Set(); Thread.Sleep(600); } }).Start();
            retenido.WaitOne();
            Assert.Throws<COMException>(() => server.AS_ApplyUpdates("dspVencido", new object[] { 1 }, 0, out errores, ref ownerData));
            Thread.Sleep(300); // deja terminar la llamada vencida en el servidor
            // The delayed call finishes on the server, and exactly one copy of the delta [1] is
            // expected in dspVencido.
            Assert.Equal(new object[] { 1 }, server.AS_GetRecords("dspVencido", -1, out recs, 0, null, ref param, ref ownerData));
        }

        [Fact]
        public void AS_Execute_LuegoAS_GetParams()
        {
            object param = new object[] { "P1", 5 };
            server.AS_Execute("dspExecute", "UPDATE", ref param, ref ownerData);
            Assert.Equal(new object[] { "P1", 5 }, server.AS_GetParams("dspExecute", ref ownerData));
        }

        [Fact]
        public void AS_RowRequest_Y_AS_DataRequest_DevuelvenLoEnviado()
        {
            object param = null;
            server.AS_Execute("dspFila", "", ref param, ref ownerData);
            Assert.Equal(new object[] { 1, "A" }, server.AS_RowRequest("dspFila", new object[] { 1, "A" }, 0, ref ownerData));
            Assert.Equal(new object[] { "" }, server.AS_DataRequest("dspFila", DBNull.Value));
        }

        [Fact]
        public void AS_GetProviderNames_EntregaLosProveedores()
        {
            object param = null;
            server.AS_Execute("dspNombres", "", ref param, ref ownerData);
            Assert.Contains("dspNombres", (object[])server.AS_GetProviderNames());
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMException()
        {
            int recs;
            object param = DBNull.Value;
            // No call creates "dspNoExiste", so BuscarProveedor throws a FaultException that names
            // it. The test expects that name in the COMException message.
            COMException e = Assert.Throws<COMException>(() => server.AS_GetRecords("dspNoExiste", -1, out recs, 0, "", ref param, ref ownerData));
            Assert.Contains("dspNoExiste", e.Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            server.Dispose();
            Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        }

        [Fact]
        public void CaidaDeSesion_ReconectaYHaceLoginOtraVez()
        {
            int errores, recs;
            object param = DBNull.Value, dataOut;
            string error;
            Login();
            server.AS_ApplyUpdates("dspReconecta", new object[] { 1 }, 0, out errores, ref ownerData);
            host.Abort();
            host = AppServer.Program.Iniciar(puerto);
            // Abort and restart drop the server session, and without a login EjecutarSQL would
            // answer -1. Expecting 1 means the client logged in again on the new connection.
            Assert.Equal(1, server.EjecutarSQL(new object[] { "SELECT ?", new object[] { 1 } }, out dataOut, out error));
            host.Abort();
            host = AppServer.Program.Iniciar(puerto);
            // The row written before both restarts is still there because the provider records are
            // static in the test process.
            Assert.Equal(new object[] { 1 }, server.AS_GetRecords("dspReconecta", -1, out recs, 0, null, ref param, ref ownerData));
        }
    }
}
