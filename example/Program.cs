// Ejemplo: hace la parte del cliente Delphi de Kactus, que crea KGnRpsutBD.KGnRpsut y lo usa como servidor de aplicaciones.
// Uso: mono Example.exe HOST PUERTO [PROGRAMA]
using System;
using System.Runtime.InteropServices;
using KGnRpsutBD;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Renders a value for the console: an object array becomes a bracketed, comma-separated
        /// list, and each element goes through the same method, so nested arrays print nested;
        /// anything else goes through Convert.ToString. For example, new object[] { 1001, "ANA" }
        /// prints as "[1001, ANA]".
        /// </summary>
        private static string Texto(object pValor)
        {
            object[] arr = pValor as object[];
            return arr == null ? Convert.ToString(pValor) : "[" + string.Join(", ", Array.ConvertAll(arr, Texto)) + "]";
        }

        public static int Main(string[] args)
        {
            KGnRpsut server = new KGnRpsut();
            try
            {
                // Host and port come from the first two arguments, and the connection is set
                // before any call that reaches the application server.
                server.Set_Appserver(args[0], args[1]);

                object dataOut;
                string error;
                // The login array holds program code, user type and user code. The program code
                // defaults to "KNMPROGR" when no third argument is given.
                int res = server.ProgramLogin(new object[] { args.Length > 2 ? args[2] : "KNMPROGR", "E", "ADMIN" }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + res + " " + Texto(dataOut) + " " + error);
                // Any result other than 0 ends the example with exit code 1, and the finally block
                // still disposes server.
                if (res != 0)
                    return 1;

                server.AsignaEmpresa(new object[] { 420 });
                res = server.EjecutarSQL(new object[] { "SELECT COD_EMPL, NOM_EMPL FROM BI_EMPLE WHERE COD_EMPL = ?", new object[] { 1001, "ANA" } }, out dataOut, out error);
                Console.WriteLine("EjecutarSQL: " + res + " " + Texto(dataOut) + " " + error);
                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());

                int errores;
                object ownerData = null;
                // ownerData starts as null and goes in by ref, and the same variable is then
                // passed to AS_GetRecords.
                server.AS_ApplyUpdates("dspEmpleados", new object[] { new object[] { 1001, "ANA" }, new object[] { 1002, "LUIS" } }, 0, out errores, ref ownerData);
                Console.WriteLine("AS_ApplyUpdates: " + errores + " errores");
                int recs;
                object param = DBNull.Value;
                object registros = server.AS_GetRecords("dspEmpleados", -1, out recs, 0, null, ref param, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + recs + " " + Texto(registros));
                return 0;
            }
            catch (COMException e)
            {
                Console.WriteLine("Error: " + e.Message);
                return 1;
            }
            finally
            {
                // Because the call sits in finally, the channel is closed on success, after a
                // rejected login and after a COMException.
                server.Dispose();
            }
        }
    }
}
