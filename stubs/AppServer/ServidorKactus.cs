// Parte del stand-in del servidor de aplicaciones Kactus: cada respuesta se calcula con lo que envía la llamada
// y lo que guarda la sesión (login, empresa, RMT); los registros por proveedor son comunes a todas las sesiones.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KGnRpsutBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKactus : IKGnRpsutWCF
    {
        private const string DirBase = "/opt/kactus";

        // Proveedor: registros y últimos parámetros de AS_Execute
        private class Proveedor
        {
            public readonly List<object> Registros = new List<object>();
            public object Params;
        }

        private static readonly Dictionary<string, Proveedor> proveedores = new Dictionary<string, Proveedor>();

        private object[] login; // Código del programa, tipo de usuario, código del usuario
        private object empresa;
        private readonly List<object[]> rmt = new List<object[]>();

        private static string Texto(object pValor)
        {
            object[] arr = pValor as object[];
            return arr == null ? Convert.ToString(pValor) : "[" + string.Join(", ", arr.Select(Texto)) + "]";
        }

        private static void Log(string pMetodo, params object[] pDatos)
        {
            Console.WriteLine(pMetodo + " " + string.Join(", ", pDatos.Select(Texto)));
        }

        private static Proveedor BuscarProveedor(string pNombre, bool pCrear)
        {
            Proveedor p;
            if (!proveedores.TryGetValue(pNombre, out p))
            {
                if (!pCrear)
                    throw new FaultException("Proveedor desconocido: " + pNombre);
                proveedores[pNombre] = p = new Proveedor();
            }
            return p;
        }

        private static string Ruta(object pCodProg, string pStParams)
        {
            return DirBase + "/" + pCodProg + (string.IsNullOrEmpty(pStParams) ? "" : " " + pStParams);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", ProviderName, Delta);
            lock (proveedores)
                BuscarProveedor(ProviderName, true).Registros.AddRange((object[])Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Log("AS_GetRecords", ProviderName, Count, CommandText, Params);
            object[] registros;
            lock (proveedores)
            {
                List<object> todos = BuscarProveedor(ProviderName, false).Registros;
                registros = (Count < 0 ? todos : todos.Take(Count)).ToArray();
            }
            RecsOut = registros.Length;
            return registros;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log("AS_DataRequest", ProviderName, Data);
            lock (proveedores)
                BuscarProveedor(ProviderName, false);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            lock (proveedores)
                return proveedores.Keys.ToArray<object>();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log("AS_GetParams", ProviderName);
            lock (proveedores)
                return BuscarProveedor(ProviderName, false).Params;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log("AS_RowRequest", ProviderName, Row, RequestType);
            lock (proveedores)
                BuscarProveedor(ProviderName, false);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", ProviderName, CommandText, Params);
            lock (proveedores)
                BuscarProveedor(ProviderName, true).Params = Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", pDataIN);
            pDataOUT = null;
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Código de programa vacío";
                return 1;
            }
            login = pDataIN;
            object[] conexiones = { new object[] { "KACTUS", "Data Source=localhost;Initial Catalog=KACTUS", empresa, "S" } };
            pDataOUT = new object[] { conexiones, pDataIN[0], 1, "1.0", "KACTUS", DirBase };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", pDataIN);
            pDataOUT = new object[] { Ruta(pDataIN[0], ""), pDataIN.Length > 1 ? pDataIN[1] : null, DateTime.Now, empresa };
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = new object[] { Ruta(pArrPrograma[0], pStParams) };
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", pDataIN);
            rmt.Add(pDataIN);
            return rmt.Count;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log("AsignaEmpresa", pDataIN);
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", pDataIN);
            pDataOUT = null;
            if (login == null)
            {
                pStError = "No hay login en la sesión";
                return -1;
            }
            List<object> fila = new List<object>((object[])pDataIN[1]);
            fila.Add(pDataIN.Length > 3 ? pDataIN[3] : empresa);
            pDataOUT = fila.ToArray();
            pStError = "";
            return 1;
        }
    }
}
