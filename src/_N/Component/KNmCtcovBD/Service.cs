using System;
using System.ServiceModel;

namespace KNmCtcovBD.ServiceReference
{
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKNmCtcovWCF", SessionMode = SessionMode.Required)]
    public interface IKNmCtcovWCF
    {
        [OperationContract(Action = "http://kactus/IKNmCtcovWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKNmCtcovWCF/AS_ApplyUpdatesResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        [OperationContract(Action = "http://kactus/IKNmCtcovWCF/AS_GetRecords", ReplyAction = "http://kactus/IKNmCtcovWCF/AS_GetRecordsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmCtcovWCF/AS_DataRequest", ReplyAction = "http://kactus/IKNmCtcovWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);
        [OperationContract(Action = "http://kactus/IKNmCtcovWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKNmCtcovWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmCtcovWCF/AS_GetParams", ReplyAction = "http://kactus/IKNmCtcovWCF/AS_GetParamsResponse")]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmCtcovWCF/AS_RowRequest", ReplyAction = "http://kactus/IKNmCtcovWCF/AS_RowRequestResponse")]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        [OperationContract(Action = "http://kactus/IKNmCtcovWCF/AS_Execute", ReplyAction = "http://kactus/IKNmCtcovWCF/AS_ExecuteResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmCtcovWCF/ProgramLogin", ReplyAction = "http://kactus/IKNmCtcovWCF/ProgramLoginResponse")]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmCtcovWCF/Generic", ReplyAction = "http://kactus/IKNmCtcovWCF/GenericResponse")]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        [OperationContract(Action = "http://kactus/IKNmCtcovWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKNmCtcovWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        [OperationContract(Action = "http://kactus/IKNmCtcovWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKNmCtcovWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmCtcovWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKNmCtcovWCF/BuscarPathProgramaArregloResponse")]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        [OperationContract(Action = "http://kactus/IKNmCtcovWCF/GenerarRMT", ReplyAction = "http://kactus/IKNmCtcovWCF/GenerarRMTResponse")]
        [ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        [OperationContract(Action = "http://kactus/IKNmCtcovWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKNmCtcovWCF/AsignaEmpresaResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        [OperationContract(Action = "http://kactus/IKNmCtcovWCF/EjecutarSQL", ReplyAction = "http://kactus/IKNmCtcovWCF/EjecutarSQLResponse")]
        [ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmCtcovWCF/Procesar", ReplyAction = "http://kactus/IKNmCtcovWCF/ProcesarResponse")]
        int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError);
        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmCtcovWCF/Progreso", ReplyAction = "http://kactus/IKNmCtcovWCF/ProgresoResponse")]
        int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError);
        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmCtcovWCF/ProcesarWeb", ReplyAction = "http://kactus/IKNmCtcovWCF/ProcesarWebResponse")]
        int ProcesarWeb(object[] pDataIn, out object[] pDataOut, out string pStError);
    }
}
