using System;
using System.ServiceModel;
using System.CodeDom.Compiler;
namespace KGnRpsutBD.ServiceReference
{
    [ServiceContract( Namespace="http://kactus", ConfigurationName="ServiceReference.IKGnRpsutWCF", SessionMode=SessionMode.Required)]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IKGnRpsutWCF
    {
        [OperationContract(Action="http://kactus/IKGnRpsutWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKGnRpsutWCF/AS_ApplyUpdatesResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        [OperationContract(Action="http://kactus/IKGnRpsutWCF/AS_GetRecords", ReplyAction="http://kactus/IKGnRpsutWCF/AS_GetRecordsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        [OperationContract(Action="http://kactus/IKGnRpsutWCF/AS_DataRequest", ReplyAction="http://kactus/IKGnRpsutWCF/AS_DataRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        [OperationContract(Action="http://kactus/IKGnRpsutWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKGnRpsutWCF/AS_GetProviderNamesResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetProviderNames();
        [OperationContract(Action="http://kactus/IKGnRpsutWCF/AS_GetParams", ReplyAction="http://kactus/IKGnRpsutWCF/AS_GetParamsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        [OperationContract(Action="http://kactus/IKGnRpsutWCF/AS_RowRequest", ReplyAction="http://kactus/IKGnRpsutWCF/AS_RowRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        [OperationContract(Action="http://kactus/IKGnRpsutWCF/AS_Execute", ReplyAction="http://kactus/IKGnRpsutWCF/AS_ExecuteResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        [OperationContract(Action="http://kactus/IKGnRpsutWCF/ProgramLogin", ReplyAction="http://kactus/IKGnRpsutWCF/ProgramLoginResponse")]
        [ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [OperationContract(Action="http://kactus/IKGnRpsutWCF/Generic", ReplyAction="http://kactus/IKGnRpsutWCF/GenericResponse")]
        [ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        [OperationContract(Action="http://kactus/IKGnRpsutWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKGnRpsutWCF/BuscarFechaServidorResponse")]
        DateTime BuscarFechaServidor();
        [OperationContract(Action="http://kactus/IKGnRpsutWCF/ActualizarSalidas", ReplyAction="http://kactus/IKGnRpsutWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        [OperationContract(Action="http://kactus/IKGnRpsutWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKGnRpsutWCF/BuscarPathProgramaArregloResponse")]
        [ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        [OperationContract(Action="http://kactus/IKGnRpsutWCF/GenerarRMT", ReplyAction="http://kactus/IKGnRpsutWCF/GenerarRMTResponse")]
        [ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        [OperationContract(Action="http://kactus/IKGnRpsutWCF/AsignaEmpresa", ReplyAction="http://kactus/IKGnRpsutWCF/AsignaEmpresaResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        [OperationContract(Action="http://kactus/IKGnRpsutWCF/EjecutarSQL", ReplyAction="http://kactus/IKGnRpsutWCF/EjecutarSQLResponse")]
        [ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
