namespace KGnFadocBD.ServiceReference {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://valrevia", ConfigurationName="ServiceReference.IKGnFadocWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKGnFadocWCF
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKGnFadocWCF/AS_ApplyUpdates", ReplyAction="http://valrevia/IKGnFadocWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKGnFadocWCF/AS_GetRecords", ReplyAction="http://valrevia/IKGnFadocWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKGnFadocWCF/AS_DataRequest", ReplyAction="http://valrevia/IKGnFadocWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKGnFadocWCF/AS_GetProviderNames", ReplyAction="http://valrevia/IKGnFadocWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKGnFadocWCF/AS_GetParams", ReplyAction="http://valrevia/IKGnFadocWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKGnFadocWCF/AS_RowRequest", ReplyAction="http://valrevia/IKGnFadocWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKGnFadocWCF/AS_Execute", ReplyAction="http://valrevia/IKGnFadocWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKGnFadocWCF/ProgramLogin", ReplyAction="http://valrevia/IKGnFadocWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKGnFadocWCF/Generic", ReplyAction="http://valrevia/IKGnFadocWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKGnFadocWCF/BuscarFechaServidor", ReplyAction="http://valrevia/IKGnFadocWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKGnFadocWCF/ActualizarSalidas", ReplyAction="http://valrevia/IKGnFadocWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKGnFadocWCF/BuscarPathProgramaArreglo", ReplyAction="http://valrevia/IKGnFadocWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKGnFadocWCF/GenerarRMT", ReplyAction="http://valrevia/IKGnFadocWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKGnFadocWCF/AsignaEmpresa", ReplyAction="http://valrevia/IKGnFadocWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKGnFadocWCF/EjecutarSQL", ReplyAction="http://valrevia/IKGnFadocWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKGnFadocWCF/AddEtapaFlujoToDataBase", ReplyAction="http://valrevia/IKGnFadocWCF/AddEtapaFlujoToDataBaseResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int AddEtapaFlujoToDataBase(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKGnFadocWCF/AddNoConformidadToDataBase", ReplyAction="http://valrevia/IKGnFadocWCF/AddNoConformidadToDataBaseResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int AddNoConformidadToDataBase(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
