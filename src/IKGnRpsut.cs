using System;
using System.Runtime.InteropServices;

namespace KGnRpsutBD
{
    /// <summary>
    /// Servicio para la DLL KRemoteBD
    /// </summary>
    [ComVisible(true), Guid("82F22F2B-DC57-4B4E-9419-92E5DD720A23")]
    public interface IKGnRpsut
    {
        /// <summary>
        /// Must be called before any other member. The implementation builds the service channel
        /// from this server and port, and keeps both so that a dropped connection can be rebuilt
        /// later.
        /// </summary>
        void Set_Appserver(string pStServidor, string pStPuerto);

        /// <summary>
        /// Envía el código del programa, obtiene la versión y de paso conecta a la BD
        /// </summary>
        /// <param name="p_data_in">
        /// Arreglo: Codigo del programa nuevo, tipo de usuario, codigo del usuario.
        /// </param>
        /// <param name="p_data_out">
        /// Retorna arreglo, donde 
        /// [0] = Arreglo con nombres de conexiones y las conexiones activas asociadas a empresas(empresa del usuario).
        ///         [x][0] - NOMBRE CONEXION
        ///         [x][1] - CONEXION  
        ///         [x][2] - EMPRESA (Puede repetirse, una conexion puede estar activa para muchas empresa, pero una empresa y un nombre de conexión no se puede repetir)
        ///         [x][3] - DEFAULT | No usar, solo para conseguir la que es default si [x][2] es DBNull
        /// [1] = Código del programa asignado para el usuario
        /// [2] = Versión del programa (numérico)
        /// [3] = Versión del programa (String)
        /// [4] = Conector.
        /// [5] = Directorio base de backup, de configuracion del xml de dap
        /// </param>
        /// <param name="p_txtError"></param>
        /// <returns></returns>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        /// <summary>
        /// The implementation lists the meaning of each input position. DBNull is accepted and sent
        /// to the service as a one-element array holding an empty string. Communication failures
        /// and timeouts are not retried here. Both raise a COMException carrying the inactivity
        /// message.
        /// </summary>
        int Generic(object pDataIN, out object pDataOUT);

        /// <summary>
        /// Obtiene la fecha del server
        /// </summary>
        DateTime BuscarFechaServidor();

        /// <summary>
        /// Actualiza las salidas de un programe
        /// </summary>
        /// <param name="pStCodProg">
        /// Codigo del programa
        /// </param>
        void ActualizarSalidas(string pStCodProg);

        /// <summary>
        /// Busca el path del programa
        /// </summary>
        /// <param name="pArrPrograma">
        /// Arreglo de programa cod. prog. , tipo de usua, cod. usua.
        /// </param>
        /// <param name="pStParams">
        /// Parametros del programa
        /// </param>
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        /// <summary>
        /// Genera un RMTLOGUSUA
        /// </summary>
        /// <param name="pDataIN">
        /// Arreglo: Path invocación (nw_target), Detalles (nw_title), Código del programa
        /// </param>
        /// <returns></returns>
        int GenerarRMT(object pDataIN);

        /// <summary>
        /// Asigna la empresa conectada en el appserver
        /// </summary>
        void AsignaEmpresa(object pDataIN);

        /// <summary>
        /// Ejecuta un Query con el numero de parametros que desee
        /// </summary>
        /// <param name="pDataIN">
        /// Posición 0 - PStQuery - String con el Query
        /// Posición 1 - PNtParams - Array con los parámetros del Query
        /// Posición 2 - PStConn - Opcional, se obtiene la conexión activa si no se entrega / Conexión a usar para la ejecución
        /// Posición 3 - EmpKactus - Opcional, se obtiene la empresa activa desde este objeto si no se entrega / Empresa del usuario
        /// </param>
        /// <param name="pDataOUT">
        /// Arreglo de salida con una fila a modo de matriz unidimenssional.
        /// </param>
        /// <param name="pStError">Si ocurre un error en la consulta</param>
        /// <returns></returns>
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }
}
