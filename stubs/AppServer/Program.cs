// Stand-in for the maker's application server, which can't be had here: a plain console host of
// IKGnFadocWCF over net.tcp at the host and port given as its two arguments. It has no database:
// it prints each call it receives and answers from what it was sent. Runs until it is ended.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KGnFadocBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorSimulado : IKGnFadocWCF
    {
        // Deltas by provider name, shared by all sessions so that they outlive a reconnect.
        private static readonly Dictionary<string, object> almacen = new Dictionary<string, object>();
        private bool logueado;

        public static ServiceHost Abrir(string host, string puerto)
        {
            ServiceHost servidor = new ServiceHost(typeof(ServidorSimulado));
            servidor.AddServiceEndpoint(typeof(IKGnFadocWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://" + host + ":" + puerto + "/");
            servidor.Open();
            return servidor;
        }

        static void Main(string[] args)
        {
            Console.WriteLine("Servidor simulado en " + Abrir(args[0], args[1]).Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        private static string Texto(object valor)
        {
            if (valor is object[] vector)
                return "{" + string.Join(", ", vector.Select(Texto)) + "}";
            return valor == null ? "null" : valor.ToString();
        }

        // Prints the call; any operation but ProgramLogin needs a logged-in session.
        private void Registrar(string operacion, params object[] argumentos)
        {
            Console.WriteLine(operacion + "(" + string.Join(", ", argumentos.Select(Texto)) + ")");
            if (!logueado)
                throw new FaultException(operacion + ": la sesión no ha iniciado sesión");
        }

        // The operations that write to the database answer with what they were sent.
        private int Eco(string operacion, object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar(operacion, (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin(" + pDataIN[0] + ")");
            pDataOUT = new object[] { pDataIN[0] };
            logueado = !string.IsNullOrEmpty(pDataIN[0] as string) && !string.IsNullOrEmpty(pDataIN[1] as string);
            pStError = logueado ? "" : "Usuario o contraseña vacíos";
            return logueado ? 0 : 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (almacen)
                almacen[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            // What was read: the command text, trimmed as a server would, and the parameters.
            OwnerData = CommandText.Trim() + " " + Texto(Params);
            RecsOut = Params.Length;
            lock (almacen)
                return almacen.ContainsKey(ProviderName) ? almacen[ProviderName] : null;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", ProviderName, Data);
            return ProviderName + " " + Texto(Data);
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            lock (almacen)
                return string.Join(",", almacen.Keys.OrderBy(k => k));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName, OwnerData);
            lock (almacen)
                return almacen.ContainsKey(ProviderName) ? almacen[ProviderName].GetType().Name : null;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            OwnerData = RequestType;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return Eco("EjecutarSQL", pDataIN, out pDataOUT, out pStError);
        }

        public int AddEtapaFlujoToDataBase(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return Eco("AddEtapaFlujoToDataBase", pDataIN, out pDataOUT, out pStError);
        }

        public int AddNoConformidadToDataBase(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return Eco("AddNoConformidadToDataBase", pDataIN, out pDataOUT, out pStError);
        }
    }
}
