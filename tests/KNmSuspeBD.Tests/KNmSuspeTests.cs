/*
 * Runs KNmSuspe end to end against Servidor, which each test instance hosts in-process on a free
 * loopback port, opening it in the constructor and closing it in Dispose. Most tests log in first,
 * because every service call except ProgramLogin faults while the session has no user.
 * ReiniciarHost closes and reopens the host, which drops the per-session Servidor instance and so
 * checks how the client handles a lost channel. Servidor keeps packets in a static store that
 * outlives hosts and tests, so each instance uses its own provider name.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KNmSuspeServer;
using Xunit;

namespace KNmSuspeBD.Tests
{
    /// <summary>
    /// Drives KNmSuspe as its COM client would, against the stand-in back end hosted here on a free
    /// port of localhost.
    /// </summary>
    public class KNmSuspeTests : IDisposable
    {
        private readonly int puerto;
        private ServiceHost host;
        private readonly KNmSuspe servidor = new KNmSuspe();
        /// <summary>
        /// The name is unique for each instance, because Servidor's packet dictionary is static.
        /// Counts and reads for this provider therefore see only what this test applied.
        /// </summary>
        private readonly string proveedor = "P" + Guid.NewGuid().ToString("N");

        public KNmSuspeTests()
        {
            // Port 0 makes the OS pick a free port. The listener is stopped at once so that
            // Servidor.Abrir can bind the same port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = Servidor.Abrir(puerto);
            servidor.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            // The client is disposed before the host is closed.
            servidor.Dispose();
            host.Close();
        }

        private int Login(string usuario, out object datosOut, out string error)
        {
            return servidor.ProgramLogin(new object[] { usuario }, out datosOut, out error);
        }

        private void Login()
        {
            object datosOut;
            string error;
            Assert.Equal(0, Login("ana", out datosOut, out error));
        }

        private void ReiniciarHost()
        {
            // Closing the host ends the open session. Calls to the new host reach a fresh Servidor
            // whose usuario is null, while the static packet store is kept.
            host.Close();
            host = Servidor.Abrir(puerto);
        }

        [Fact]
        public void ProgramLogin_acepta_rechaza_y_sin_conexion_da_0()
        {
            object datosOut;
            string error;
            Assert.Equal(0, Login("ana", out datosOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])datosOut);

            Assert.Equal(1, Login("", out datosOut, out error));
            Assert.Equal("Usuario no válido", error);

            ReiniciarHost();
            Assert.Equal(0, Login("ana", out datosOut, out error));
            // With the channel broken by the restart, the test expects a result of 0, datosOut set
            // to 0 and a non-empty error, not the 1 used for a rejected user.
            Assert.Equal(0, datosOut);
            Assert.False(string.IsNullOrEmpty(error));
        }

        [Fact]
        public void Paquete_aplicado_se_lee_nombra_y_cuenta()
        {
            Login();
            int errores, registros;
            object ownerData = "", parametros = DBNull.Value;
            // Servidor's AS_ApplyUpdates returns null, and the test expects the client to hand
            // this back as DBNull.Value.
            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates(proveedor, Encoding.UTF8.GetBytes("uno"), 0, out errores, ref ownerData));
            servidor.AS_ApplyUpdates(proveedor, Encoding.UTF8.GetBytes("dos"), 0, out errores, ref ownerData);

            // A Count of -1 makes Servidor take every packet. It joins their bytes in order, so
            // "uno" and "dos" give "unodos" with RecsOut 2.
            object datos = servidor.AS_GetRecords(proveedor, -1, out registros, 0, null, ref parametros, ref ownerData);
            Assert.Equal("unodos", Encoding.UTF8.GetString((byte[])datos));
            Assert.Equal(2, registros);
            Assert.Equal("", parametros);

            parametros = 7;
            // A Count of 1 takes only the first packet applied.
            datos = servidor.AS_GetRecords(proveedor, 1, out registros, 0, "", ref parametros, ref ownerData);
            Assert.Equal("uno", Encoding.UTF8.GetString((byte[])datos));
            Assert.Equal("", parametros);

            // Contains is used rather than Equal because the static store also holds providers
            // from other tests that applied packets.
            Assert.Contains(proveedor, ((string)servidor.AS_GetProviderNames()).Split(','));
            // AS_GetParams returns the number of packets stored for the provider.
            Assert.Equal(2, servidor.AS_GetParams(proveedor, ref ownerData));
        }

        [Fact]
        public void DataRequest_RowRequest_y_Execute()
        {
            Login();
            object ownerData = "", parametros = "";
            Assert.Equal("a,b", servidor.AS_DataRequest(proveedor, new object[] { "a", "b" }));
            // The test expects DBNull.Value passed as the data to come back as an empty string
            // after Servidor's comma join.
            Assert.Equal("", servidor.AS_DataRequest(proveedor, DBNull.Value));
            Assert.Equal("fila", servidor.AS_RowRequest(proveedor, "fila", 0, ref ownerData));
            servidor.AS_Execute(proveedor, "UPDATE", ref parametros, ref ownerData);
            // Servidor's AS_Execute writes CommandText into OwnerData, which comes back through
            // the ref parameter.
            Assert.Equal("UPDATE", ownerData);
        }

        [Fact]
        public void Llamadas_de_IKNmSuspe()
        {
            Login();
            object datosOut;
            string error;
            Assert.Equal(2, servidor.Generic(new object[] { "x", 1 }, out datosOut));
            Assert.Equal(new object[] { "x", 1 }, (object[])datosOut);
            // The test expects DBNull.Value to reach the server as a one-element array holding "",
            // so the length is 1.
            Assert.Equal(1, servidor.Generic(DBNull.Value, out datosOut));
            Assert.Equal(new object[] { "" }, (object[])datosOut);

            // Client and server run on the same machine, so the server's time is expected to be
            // within a minute of the local clock.
            Assert.True(Math.Abs((servidor.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
            // These two calls are only checked for not throwing.
            servidor.ActualizarSalidas("PROG");
            servidor.AsignaEmpresa(new object[] { "01" });
            servidor.BuscarPathProgramaArreglo(new object[] { "a", "b" }, "-p", "U", "ana", out datosOut);
            Assert.Equal(new object[] { "a -p", "b -p" }, (object[])datosOut);
            Assert.Equal(3, servidor.GenerarRMT(new object[] { 1, 2, 3 }));

            Assert.Equal(0, servidor.EjecutarSQL(new object[] { "SELECT 1" }, out datosOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])datosOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void Fallo_del_servicio_llega_como_COMException_con_su_texto()
        {
            object ownerData = "";
            // No login happened, so Servidor's session check faults. The test expects the fault's
            // text to arrive as the COMException message.
            COMException e = Assert.Throws<COMException>(() => servidor.AS_GetParams(proveedor, ref ownerData));
            Assert.Equal("No hay sesión: llame primero a ProgramLogin", e.Message);
        }

        [Fact]
        public void Tras_perder_la_sesion_reconecta_y_repite_el_login()
        {
            Login();
            ReiniciarHost();
            int registros;
            object ownerData = "", parametros = DBNull.Value;
            // After a restart, this read is expected to succeed without a new login from the test.
            // It returns 0 records because the provider is still empty.
            servidor.AS_GetRecords(proveedor, -1, out registros, 0, "", ref parametros, ref ownerData);
            Assert.Equal(0, registros);

            object datosOut;
            string error;
            ReiniciarHost();
            COMException e = Assert.Throws<COMException>(() => servidor.EjecutarSQL(new object[] { "SELECT 1" }, out datosOut, out error));
            // Unlike the read above, EjecutarSQL is expected to fail once after a restart with a
            // message asking to log in again, and to succeed on the next call.
            Assert.EndsWith("por favor ingrese nuevamente", e.Message);
            Assert.Equal(0, servidor.EjecutarSQL(new object[] { "SELECT 1" }, out datosOut, out error));

            int errores;
            ReiniciarHost();
            Assert.Throws<COMException>(() => servidor.AS_ApplyUpdates(proveedor, Encoding.UTF8.GetBytes("uno"), 0, out errores, ref ownerData));
            // The update that failed after the restart was not stored, so the count stays 0.
            Assert.Equal(0, servidor.AS_GetParams(proveedor, ref ownerData));

            Assert.Equal(1, Login("", out datosOut, out error));
            ReiniciarHost();
            e = Assert.Throws<COMException>(() => servidor.AS_GetRecords(proveedor, -1, out registros, 0, "", ref parametros, ref ownerData));
            // The last login tried the empty user. After the restart, the test expects that user's
            // rejection text to come back as the error of the next read.
            Assert.Equal("Usuario no válido", e.Message);
        }

        [Fact]
        public void Dispose_cierra_el_canal()
        {
            Login();
            servidor.Dispose();
            // After Dispose, any call is expected to fail as a COMException.
            Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
        }
    }
}
