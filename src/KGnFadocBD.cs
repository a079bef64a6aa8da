/*
 * Exposes a COM-registered class that forwards each call from a COM client, covering the Midas
 * IAppServer data-provider calls and a set of business operations, to a sessionful WCF service
 * through one client channel held in com. Set_Appserver must run first to build that channel, and
 * ProgramLogin keeps its input so InicializaServer can rebuild the channel and log in again with
 * the same values. Most methods convert COM variants (DBNull, boxed arrays) into the typed arrays
 * the contract expects, call the service and turn every failure into a COMException. Some methods
 * rebuild the session and retry once on a lost connection, and others only report it. Dispose
 * closes the channel, or aborts it if it has faulted.
 */
using System;
using Midas;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KGnFadocBD.ServiceReference;
using ValreviaDiscovery;
namespace KGnFadocBD
{
    /// <summary>
    /// COM-facing contract. It declares the business operations only; the IAppServer members reach
    /// COM through the class's AutoDual interface.
    /// </summary>
    [Guid("991B4968-36DA-4775-AA79-5B90B51E3C0A"), ComVisible(true)]
    public interface IKGnFadoc
    {
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// Returns the service's login result. InicializaServer treats 1 as a failed login.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int AddEtapaFlujoToDataBase(object pDataIN, out object pDataOUT, out string pStError);
        int AddNoConformidadToDataBase(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual publishes every public member of the class, including the IAppServer ones, as a
    /// dual interface under this ProgId.
    /// </summary>
    [Guid("6A2BCB22-DF7A-48B3-9854-0336B5B41F64")]
    [ClassInterface(ClassInterfaceType.AutoDual),
    ProgId("KGnFadocBD.KGnFadoc"), ComVisible(true)]
    public class KGnFadoc : IKGnFadoc, Midas.IAppServer, System.IDisposable
    {
        /// <summary>
        /// Current service channel, cast to IClientChannel where its state matters. It stays null
        /// until Set_Appserver runs, so any earlier call throws NullReferenceException, which the
        /// catch-all blocks turn into a COMException.
        /// </summary>
        private IKGnFadocWCF com;
        /// <summary>
        /// Last login input, kept so InicializaServer can replay the same login on a new session.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Both Set_Appserver arguments are kept so InicializaServer can build an identical
        /// channel.
        /// </summary>
        private string g_valueA;
        private string g_valueB;
        /// <summary>
        /// Text shown to the caller for timeouts and lost connections, placed after the exception
        /// type name. It tells the user the inactivity time was exceeded and asks them to log in
        /// again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        public KGnFadoc()
        {
		}

        /// <summary>
        /// Order matters: the channel is replaced first, because the old one may be faulted and the
        /// service requires a session. Only then is the stored login replayed on the new session.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            // Only a result of 1 raises an error. If ProgramLogin itself loses the connection it
            // returns 0, so no exception is thrown here and the caller goes on to its retry.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }


        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // Each call replaces the channel and then aborts the previous one, often faulted; the
            // service contract requires a session, so server-side state from the old channel does
            // not carry over and a new login is needed.
            IKGnFadocWCF anterior = com;
            com = new ServiceWrapper<IKGnFadocWCF>(valueA, valueB).Channel;
            if (anterior != null)
                ((IClientChannel)anterior).Abort();
        }
		#region IAppServer
		/// <summary>
		/// A null result is returned as DBNull.Value so the COM client receives a variant Null
		/// instead of an empty variant.
		/// </summary>
		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object obj1 = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj1 == null)
                    return System.DBNull.Value;
                else
                    return obj1;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // ahead of the communication catches. Otherwise a server-side error would trigger
                // a re-login and a resend.
                throw new COMException(ex.Message);
            }
            catch (CommunicationObjectFaultedException)
            {
                // The channel had faulted before the call, so the delta never left it and is sent
                // once more on a new session. Any other dropped connection goes to the last catch, and
                // the next call finds the channel faulted.
                // One retry only: if the re-login or the second call fails, that exception is not
                // caught here and reaches the COM caller as whatever type it is, unwrapped.
                InicializaServer();

                object obj1 = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj1 == null)
                    return System.DBNull.Value;
                else
                    return obj1;
            }
            catch (TimeoutException tioex)
            {
                // The server may have applied the delta before the reply was lost, so it is not
                // sent again: the session is rebuilt for the next call and the caller is told.
                InicializaServer();
                throw new COMException(tioex.GetType().FullName + Message);
            }
			catch(Exception ex)
			{
                // The type name is joined to the message with no separator, for example
                // "System.InvalidCastException" followed directly by the text.
                throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
		{
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }

            // A variant Null for Params becomes "". Because that is not an array, the next branch
            // wraps it, so the service receives the one-element array [""].
            if (Params is System.DBNull)
            {
                Params = "";
            }

            object[] vParams;

			// An array is passed through unchanged, and any other value is wrapped. For example,
			// Params = 5 is sent as {5}.
			if (Params is object[] && !(Params is System.DBNull))
            { 
                vParams = (object[])Params;
            }
			else
            {
                vParams = new object[1];
                vParams[0] = Params;
            }

			try
			{
                System.Object getRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParams, ref OwnerData);

                // The service may update vParams by reference, but that array is not copied back:
                // the COM caller always gets "" in Params.
                Params = "";

                return getRecords;

			}
			catch(FaultException fex)
			{
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                System.Object getRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParams, ref OwnerData);

                Params = "";

                return getRecords;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                System.Object getRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParams, ref OwnerData);

                Params = "";

                return getRecords;
            }
			catch(Exception ex)
			{
                throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}

		/// <summary>
		/// Data must be DBNull or an object array. The cast runs outside the try, so any other
		/// value raises an InvalidCastException that reaches the caller unwrapped.
		/// </summary>
		public object AS_DataRequest(string ProviderName, object Data)
		{
			object[] vData;

			if(!(Data is DBNull))
            {
                vData = (object[])Data;
            }
			else
			{
                // A variant Null is sent as the one-element array [""].
                vData = new object[1];
                vData[0] = "";
			}

			try
			{

                return com.AS_DataRequest(ProviderName, vData);

			}
			catch(FaultException fex)
			{
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return com.AS_DataRequest(ProviderName, vData);

            }
			catch(TimeoutException tioex)
			{
                throw new COMException(tioex.GetType().FullName + Message);
			}
			catch(Exception ex)
			{
                throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}

		/// <summary>
		/// This call carries no arguments. A lost connection triggers one re-login and a second
		/// call.
		/// </summary>
		public object AS_GetProviderNames() 
		{
			try
			{
                return com.AS_GetProviderNames();
			}
			catch(FaultException fex)
			{
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
			catch(TimeoutException tioex)
			{
                throw new COMException(tioex.GetType().FullName + Message);
			}
			catch(Exception ex)
			{
                throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}

		/// <summary>
		/// Follows the same pattern as AS_GetProviderNames. OwnerData goes to the service by
		/// reference, so the value the service writes back reaches the COM caller.
		/// </summary>
		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			try
			{
                return com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch(FaultException fex)
			{
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
			catch(TimeoutException tioex)
			{
                throw new COMException(tioex.GetType().FullName + Message);
			}
			catch(Exception ex)
			{
                throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}

		/// <summary>
		/// Row is passed through without conversion, unlike the array normalization done in
		/// AS_GetRecords and AS_DataRequest.
		/// </summary>
		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			try
			{
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch(FaultException fex)
			{
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
			catch(TimeoutException tioex)
			{
                throw new COMException(tioex.GetType().FullName + Message);
			}
			catch(Exception ex)
			{
                throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}

		/// <summary>
		/// No call here is retried or re-logged. A lost connection is reported with its own message
		/// and the channel is left as it is.
		/// </summary>
		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			try
			{
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
			}
			catch(FaultException fex)
			{
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.Message);
            }
			catch(TimeoutException tioex)
			{
                throw new COMException(tioex.GetType().FullName + Message);
			}
			catch(Exception ex)
			{
                throw new COMException(ex.GetType().FullName + ex.Message);
			}
        }
        #endregion

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            object[] p_data_in_vector;

            try
            {
                // The input is stored before the cast, so even a login that later fails leaves it
                // available for InicializaServer.
                g_data_in = p_data_in;

                // A value that is not an array throws InvalidCastException, which the last catch
                // turns into a COMException.
                p_data_in_vector = (object[])p_data_in;

                object[] p_data_out_vector;
                int iLogin = com.ProgramLogin(p_data_in_vector, out p_data_out_vector, out p_txtError );

                p_data_out = p_data_out_vector;

                return iLogin;
            }
            catch(FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch(CommunicationException cex)
            {
                // A lost connection does not throw. The method returns 0 with p_data_out set to a
                // boxed 0, and the cause is in p_txtError, so callers must check that text.
                p_data_out = 0;
                p_txtError = cex.Message;
                return 0;
            }
            catch(TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch(Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] lDataIN;
            // A variant Null is sent as [""]. Any other value must be an object array, and because
            // this conversion runs outside the try, a wrong type throws unwrapped.
            if (pDataIN is System.DBNull)
            {
                lDataIN = new object[1];
                lDataIN[0] = "";
            }
            else
                lDataIN = (object[])pDataIN;

			try
			{
				object[] lDataOUT;

				int iGeneric = com.Generic(lDataIN, out lDataOUT);
				pDataOUT = lDataOUT;

				return iGeneric;
            
			}
			catch(FaultException fex)
			{
                throw new COMException(fex.Message);
			}
			catch(CommunicationException ce)
			{
                // No retry happens here. The caller sees the type name followed directly by
                // Message, with no space between them.
                throw new COMException(ce.GetType().FullName + Message);
			}
			catch(TimeoutException tioex) 
			{
                throw new COMException(tioex.GetType().FullName + Message);
			}
			catch(Exception ex)
			{
                throw new COMException(ex.GetType().FullName + ex.Message);
			}

        }

        public DateTime BuscarFechaServidor()
        {
			try
			{
                return com.BuscarFechaServidor();
            
			}
			catch(FaultException fex)
			{
                throw new COMException(fex.Message);
			}
			catch(CommunicationException ce)
			{
                // From here on the type name and text are separated by two spaces, for example
                // "System.TimeoutException  El tiempo…".
                throw new COMException(ce.GetType().FullName + "  " + Message);
			}
			catch(TimeoutException tioex) 
			{
                throw new COMException(tioex.GetType().FullName + "  " + Message);
			}
			catch(Exception ex)
			{
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
			}
        }

        public void ActualizarSalidas(string pStCodProg)
        {
			try
			{
                com.ActualizarSalidas(pStCodProg);
            
			}
			catch(FaultException fex)
			{
                throw new COMException(fex.Message);
			}
			catch(CommunicationException ce)
			{
                throw new COMException(ce.GetType().FullName + "  " + Message);
			}
			catch(TimeoutException tioex) 
			{
                throw new COMException(tioex.GetType().FullName + "  " + Message);
			}
			catch(Exception ex)
			{
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
			}
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, 
                string pStCodUsua, out object pDataOUT)
        {
			try
			{
				// This cast runs inside the try, so a non-array input reaches the caller as
				// "System.InvalidCastException  " followed by the message.
				object[] lPrograma = (object[])pArrPrograma;
				object[] lDataOUT;

                com.BuscarPathProgramaArreglo(lPrograma, pStParams, pStTipUsua, pStCodUsua, out lDataOUT);

				pDataOUT = lDataOUT;
                
			}
			catch(FaultException fex)
			{
                throw new COMException(fex.Message);
			}
			catch(CommunicationException ce)
			{
                throw new COMException(ce.GetType().FullName + "  " + Message);
			}
			catch(TimeoutException tioex) 
			{
                throw new COMException(tioex.GetType().FullName + "  " + Message);
			}
			catch(Exception ex)
			{
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
			}
        }

        public int GenerarRMT(object pDataIN)
        {
			try
			{
				object[] lDataIN = (object[])pDataIN;

                return com.GenerarRMT(lDataIN);
            
			}
			catch(FaultException fex)
			{
                throw new COMException(fex.Message);
			}
			catch(CommunicationException ce)
			{
                throw new COMException(ce.GetType().FullName + "  " + Message);
			}
			catch(TimeoutException tioex) 
			{
                throw new COMException(tioex.GetType().FullName + "  " + Message);
			}
			catch(Exception ex)
			{
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
			}
        }

        public void AsignaEmpresa(object pDataIN)
        {
			try
			{
				object[] lDataIN = (object[]) pDataIN;

                com.AsignaEmpresa(lDataIN);
            
			}
			catch(FaultException fex)
			{
                throw new COMException(fex.Message);
			}
			catch(CommunicationException ce)
			{
                throw new COMException(ce.GetType().FullName + "  " + Message);
			}
			catch(TimeoutException tioex) 
			{
                throw new COMException(tioex.GetType().FullName + "  " + Message);
			}
			catch(Exception ex)
			{
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
			}
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
		    try
            {
				// The cast is inside the try, so a wrong input type is reported as a COMException
				// and not raised unwrapped.
				object[] lDataIN = (object[])pDataIN;
                object[] lDataOUT;

                int iEjecutar = com.EjecutarSQL(lDataIN, out lDataOUT, out pStError);
				pDataOUT = lDataOUT;

                return iEjecutar;

            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationObjectFaultedException)
            {
                // Only a channel that had faulted before the call never sent the statement, so only
                // then is it sent again; any other dropped connection goes to the last catch, and the
                // next call finds the channel faulted.
                InicializaServer();
                // The input is cast again because the locals declared in the try block are out of
                // scope in this catch.
                object[] lDataIN = (object[])pDataIN;
                object[] lDataOUT;

                int iEjecutar = com.EjecutarSQL(lDataIN, out lDataOUT, out pStError);
                pDataOUT = lDataOUT;

                return iEjecutar;
            }
            catch (TimeoutException tioex)
            {
                // The server may have run the statement before the reply was lost, so it is not
                // sent again: the session is rebuilt for the next call and the caller is told.
                InicializaServer();
                throw new COMException(tioex.GetType().FullName + "  " + Message);
            }
            catch(Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int AddEtapaFlujoToDataBase(object pDataIN, out object pDataOUT, out string pStError)
        {
			try
			{
				// The cast happens inside the try. A lost connection or a timeout is reported and
				// never retried, so the caller decides whether to resend.
				object[] lDataIN = (object[])pDataIN;
				object[] lDataOUT;

                int iAdd = com.AddEtapaFlujoToDataBase(lDataIN, out lDataOUT, out pStError);
				pDataOUT = lDataOUT;

                return iAdd;
            
			}
			catch(FaultException fex)
			{
                throw new COMException(fex.Message);
			}
			catch(CommunicationException ce)
			{
                throw new COMException(ce.GetType().FullName + "  " + Message);
			}
			catch(TimeoutException tioex) 
			{
                throw new COMException(tioex.GetType().FullName + "  " + Message);
			}
			catch(Exception ex)
			{
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
			}
        }

        public int AddNoConformidadToDataBase(object pDataIN, out object pDataOUT, out string pStError)
        {
			try
			{
				// Follows the same pattern as AddEtapaFlujoToDataBase: the service's error text
				// returns through pStError and a COMException is raised for transport failures.
				object[] lDataIN = (object[])pDataIN;
				object[] lDataOUT;

                int iAdd = com.AddNoConformidadToDataBase(lDataIN, out lDataOUT, out pStError);
				pDataOUT = lDataOUT;

                return iAdd;
            
			}
			catch(FaultException fex)
			{
                throw new COMException(fex.Message);
			}
			catch(CommunicationException ce)
			{
                throw new COMException(ce.GetType().FullName + "  " + Message);
			}
			catch(TimeoutException tioex) 
			{
                throw new COMException(tioex.GetType().FullName + "  " + Message);
			}
			catch(Exception ex)
			{
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
			}
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {

        }
        #region IDisposable Members

        /// <summary>
        /// Closing a faulted channel throws, so a faulted channel is aborted and any other one is
        /// closed gracefully, which also ends its server session.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }

        #endregion
    }
}
