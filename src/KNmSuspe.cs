/*
 * Wraps a session-based WCF service contract in a COM-visible class, so COM clients can reach the
 * data-provider operations of Midas.IAppServer and the extra operations of IKNmSuspe through one
 * object. Set_Appserver must run first: it stores the two connection values and opens the channel
 * in com that the other members call through. ProgramLogin keeps its input in g_data_in. On a
 * CommunicationException, some methods call InicializaServer, which rebuilds the channel from the
 * stored values and replays that login before retrying. Most failures are rethrown as COMException
 * so the COM caller gets an HRESULT error, and Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmSuspeBD
{
    /// <summary>
    /// AutoDual exposes the public members to both early- and late-bound COM clients. The fixed
    /// Guid and ProgId are the identity that registered clients use to create this class.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("309D0036-7EBC-4B05-A95E-BE665BC8F241")]
    [ProgId("KNmSuspeBD.KNmSuspe")]
    public class KNmSuspe: IKNmSuspe, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Appended after an exception's type name when a timeout, or in several methods a
        /// communication failure, is reported to the COM caller.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Channel to the session service. It is null until Set_Appserver runs, and is replaced
        /// each time that method runs, including from InicializaServer.
        /// </summary>
        private ServiceReference.IKNmSuspeWCF com;
        /// <summary>
        /// Login payload last passed to ProgramLogin; InicializaServer sends it again on a new
        /// channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These two receive the outputs of the replayed login. g_Txterror becomes the COMException
        /// message when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// The two values last given to Set_Appserver, passed back to it unchanged by
        /// InicializaServer.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// No channel is created here, so a new instance cannot call the service until
        /// Set_Appserver runs.
        /// </summary>
        public KNmSuspe()
        {
        }

        /// <summary>
        /// The contract requires a session, so the new channel opens a new one; the stored login
        /// payload is sent on it before the caller repeats its own request.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_host,g_port );
            // Only a return of exactly 1 throws. ProgramLogin turns a communication failure or
            // timeout into 0 with the text in g_Txterror, so those do not throw here, and the
            // caller's retry then runs on the new channel.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }


        #region IAppServer Members
        /// <summary>
        /// Keeps both values so InicializaServer can build a new channel after the session is lost.
        /// It must be called before any other member, or com is null. A previous channel is aborted.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_host = valueA;
            g_port = valueB;
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKNmSuspeWCF>(valueA,valueB).Channel;
        }

        /// <summary>
        /// On a communication failure, the call is retried once after reconnecting. An exception
        /// thrown by that retry leaves the method unwrapped, not as a COMException. A timeout
        /// reconnects and is reported with the inactivity text; the delta is not sent again, as the
        /// server may already have applied it.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object res;
            try
            {
                res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop marshals as a VT_NULL
                // variant instead of the VT_EMPTY that null gives.
                if (res == null)
                    return System.DBNull.Value;
                else
                    return res;
            } 
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // above the next one. Otherwise an error reported by the service would trigger a
                // reconnect and a resend. Only the fault's message is passed on.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            } 
            catch (CommunicationException )
            {
                // ErrorCount and OwnerData handed back to the caller come from this second call.
                this.InicializaServer();
                res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (res == null)
                    return System.DBNull.Value;
                else
                    return res;
            }
            catch (TimeoutException t)
            {
                this.InicializaServer();
                // The type name and text are joined with no separator, e.g.
                // "System.TimeoutException" followed directly by the sentence.
                throw new System.Runtime.InteropServices.COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                // Any other exception keeps its full type name as a prefix to its message, again
                // with no separator.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Retries once after reconnecting, for both communication failures and timeouts. An
        /// exception thrown by that retry leaves the method unwrapped.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // COM callers may pass null or DBNull. Each is replaced by an empty string before the
            // contract call.
            if (CommandText == null)
                CommandText = "";
            if (Params is System.DBNull)
                Params = "";
            object[] parametros;
            // The contract takes object[]. An array passes as is and a scalar is wrapped, e.g.
            // Params = 7 gives {7} and DBNull gives {""}.
            if (Params is object[])
                parametros = (object[])Params;
            else
            {
                parametros = new object[1];
                parametros[0] = Params;
            }
            object result;
            try
            {
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                // The caller's Params is reset to "". The array the service returns through ref
                // parametros is not handed back.
                Params = "";
                return result;
            } 
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            } 
            catch (CommunicationException )
            {
                this.InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException )
            {
                this.InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }


        }

        /// <summary>
        /// One retry after a reconnect on a communication failure. A timeout is reported with the
        /// inactivity text and does not reconnect.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] parametros;
            // Unlike AS_GetRecords, a non-DBNull value is cast, not wrapped. This happens before
            // the try, so a scalar raises an InvalidCastException that reaches the caller
            // unwrapped.
            if (! (Data is System.DBNull))
                parametros = (object[])Data;
            else
            {
                parametros = new object[1];
                parametros[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, parametros);
            } 
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            } 
            catch (CommunicationException)
            {
                this.InicializaServer();
                // Exceptions from this retry are not caught, so they leave as their own types.
                return com.AS_DataRequest(ProviderName, parametros);
            }
            catch (TimeoutException t)
            {
                throw new System.Runtime.InteropServices.COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Lists the service's providers. A communication failure reconnects and asks once more,
        /// and a timeout is only reported.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            } 
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            } 
            catch (CommunicationException )
            {
                this.InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException t)
            {
                throw new System.Runtime.InteropServices.COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData goes by ref to the service on both the first call and the retry.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            } 
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            } 
            catch (CommunicationException )
            {
                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException t)
            {
                throw new System.Runtime.InteropServices.COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same mapping as AS_GetParams: one retry after a reconnect on communication failure, and
        /// no reconnect on timeout.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            } 
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            } 
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException t)
            {
                throw new System.Runtime.InteropServices.COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// No retry and no reconnect here: a communication failure is rethrown with its own
        /// message, and com keeps the same channel.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            } 
            catch (FaultException  e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (TimeoutException t)
            {
                throw new System.Runtime.InteropServices.COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion



        /// <summary>
        /// Called by COM clients and by InicializaServer to replay the login. Returns the service's
        /// result code.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call so a later reconnect can send the same payload.
                this.g_data_in = p_data_in;
                // A non-array input throws InvalidCastException, which the last catch rethrows
                // with its message only.
                object[] parametrosIn = (object[])p_data_in;
                object[] parametrosOut;
                int resultado;
                resultado = com.ProgramLogin(parametrosIn, out parametrosOut, out p_txtError);
                p_data_out = parametrosOut;
                return resultado;
            } 
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Connection failures do not throw. The result is 0, p_data_out is a boxed 0 and
                // p_txtError holds the message, so a return of 0 alone does not show the login
                // reached the service.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException t)
            {
                p_data_out = 0;
                p_txtError = t.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// No reconnect in this method: both communication failures and timeouts surface as the
        /// type name plus the inactivity text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] parametrosIn;
            // DBNull becomes {""}. Any other value is cast before the try, so a non-array raises
            // an InvalidCastException that is not wrapped.
            if (pDataIN is System.DBNull)
            {
                parametrosIn = new object[1];
                parametrosIn[0] = "";
            }
            else
                parametrosIn = (object[])pDataIN;
            try
            {
                object[] parametrosOut;
                int resultado;
             
                resultado = com.Generic(parametrosIn, out parametrosOut);
                // The returned array is passed to COM as the out value, replacing the caller's
                // variant.
                pDataOUT = parametrosOut;
                return resultado;
            } 
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + this.MensajeInactividad);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + this.MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Reads the server's date and time with no retry. From here on, messages join the type
        /// name and text with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            } 
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            } 
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.MensajeInactividad);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + this.MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Same error mapping as BuscarFechaServidor, for a call with no result.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            } 
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.MensajeInactividad);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + this.MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array pArrPrograma becomes a COMException
                // carrying the InvalidCastException type name.
                object[] parametrosIn = (object[])pArrPrograma;
                object[] parametrosOut;
                com.BuscarPathProgramaArreglo(parametrosIn, pStParams, pStTipUsua, pStCodUsua, out parametrosOut);
                // Assigned only on success; every failure path throws, so no out value is left
                // unset.
                pDataOUT = parametrosOut;
            }
            catch (FaultException e)
            {  
                throw new COMException(e.Message);
            } 
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.MensajeInactividad);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + this.MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result, with the error mapping of BuscarFechaServidor and
        /// no retry.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] parametrosIn = (object[])pDataIN;
                return com.GenerarRMT(parametrosIn);
            } 
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            } 
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " +this.MensajeInactividad);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + this.MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Same pattern as GenerarRMT with no result: the input is cast inside the try and the call
        /// is sent once.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] parametrosIn = (object[])pDataIN;
                com.AsignaEmpresa(parametrosIn);
            } 
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            } 
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " +this.MensajeInactividad);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + this.MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Retries once after a reconnect on a communication failure. The retry repeats the cast and
        /// the call in full, so the query runs a second time. Exceptions from the retry leave
        /// unwrapped. A timeout reconnects and is reported with the inactivity text; the statement
        /// is not sent again, as the server may already have run it.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // This cast is inside the try, but the retry branch repeats it outside any
                // handler, so a bad input seen there is not wrapped.
                object[] parametrosIn = (object[])pDataIN;
                object[] parametrosOut;
                int resultado;
                resultado = com.EjecutarSQL(parametrosIn, out parametrosOut, out pStError);
                pDataOUT= parametrosOut;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                object[] parametrosIn = (object[])pDataIN;
                object[] parametrosOut;
                int resultado;
                resultado = com.EjecutarSQL(parametrosIn, out parametrosOut, out pStError);
                pDataOUT = parametrosOut;
                return resultado;
            }
            catch (TimeoutException t)
            {
                this.InicializaServer();
                throw new COMException(t.GetType().FullName + "  " + this.MensajeInactividad);
            }           
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " +e.Message);
            }
        }


        #region IDisposable Members

        /// <summary>
        /// Close ends a healthy channel gracefully, but calling Close on a faulted WCF channel
        /// throws, so a faulted one is aborted instead. com still refers to the closed channel
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #endregion
    }



    /// <summary>
    /// COM interface for the members beyond Midas.IAppServer. Its fixed Guid identifies it to COM
    /// clients, and member order and signatures here define what those clients bind to.
    /// </summary>
    [ComVisible(true)]
    [Guid("DE7D5493-C0DD-48C2-AC12-AF2AA4B0A1ED")]
    public interface IKNmSuspe
    {

        /// <summary>
        /// Must be called before every other member, since it creates the channel they use.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
