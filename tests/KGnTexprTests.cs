/*
 * Drives the KGnTexpr client against the in-process KGnTexprServer over loopback net.tcp. xUnit
 * builds a new class instance for every test, so each test gets its own port, a new server object
 * with empty memory and a client already pointed at it. Dispose closes the client before the host.
 * The first group checks that each call reaches the server and returns its answer. The second
 * checks the error paths: server faults turning into COMException, a server restart under open
 * clients, DBNull arguments sent as empty text, and calls made after Dispose.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KGnTexprBD;
using Xunit;

namespace KGnTexprBD.Tests
{
    // Cada prueba abre el servidor stand-in en su propio puerto de loopback y usa KGnTexpr como el cliente Delphi.
    public class KGnTexprTests : IDisposable
    {
        #region Declaración de variables
        /// <summary>
        /// Runs as a field initializer, so the port is chosen before the constructor opens the host
        /// on it.
        /// </summary>
        private readonly string g_puerto = PuertoLibre();
        private ServiceHost g_host;
        private readonly KGnTexpr g_server = new KGnTexpr();
        /// <summary>
        /// Used as the delta by Guardar and compared with what AS_GetRecords and AS_RowRequest
        /// return.
        /// </summary>
        private readonly byte[] g_paquete = Encoding.UTF8.GetBytes("paquete");
        #endregion
        #region Preparación
        public KGnTexprTests()
        {
            // The host must be listening before Set_Appserver, because Set_Appserver throws a
            // SocketException when nothing answers on the port.
            g_host = KGnTexprServer.Program.Abrir(int.Parse(g_puerto));
            g_server.Set_Appserver("localhost", g_puerto);
        }

        public void Dispose()
        {
            g_server.Dispose();
            g_host.Close();
        }

        /// <summary>
        /// Binding port 0 lets the system pick a free loopback port; the listener is stopped so the
        /// host can bind that port.
        /// </summary>
        private static string PuertoLibre()
        {
            var lListener = new TcpListener(IPAddress.Loopback, 0);
            lListener.Start();
            int lPuerto = ((IPEndPoint)lListener.LocalEndpoint).Port;
            lListener.Stop();
            return lPuerto.ToString();
        }

        private int Ingresar(KGnTexpr pServer, string pUsuario, out object pDataOut, out string pError)
        {
            // The password is always "secreto"; only the user name varies between tests.
            return pServer.ProgramLogin(new object[] { pUsuario, "secreto" }, out pDataOut, out pError);
        }

        private object Guardar(string pProveedor)
        {
            int lErrores;
            object lOwner = null;
            return g_server.AS_ApplyUpdates(pProveedor, g_paquete, 0, out lErrores, ref lOwner);
        }
        #endregion
        #region Un trabajo, una prueba
        [Fact]
        public void Set_Appserver_abre_el_canal_al_puerto_dado()
        {
            // A fresh port has no listener, so Set_Appserver fails at once instead of at the first
            // call.
            Assert.ThrowsAny<SocketException>(() => new KGnTexpr().Set_Appserver("localhost", PuertoLibre()));
            // A new server holds no providers, and joining no names gives the empty text.
            Assert.Equal("", g_server.AS_GetProviderNames());
        }

        [Fact]
        public void ProgramLogin_devuelve_el_codigo_y_los_datos_o_el_rechazo()
        {
            object lDataOut;
            string lError;
            Assert.Equal(0, Ingresar(g_server, "ana", out lDataOut, out lError));
            Assert.Equal(new object[] { "ana", "secreto" }, (object[])lDataOut);
            // An empty user gets code 1 and the rejection text in lError instead of an exception.
            Assert.Equal(1, Ingresar(g_server, "", out lDataOut, out lError));
            Assert.Equal("Usuario vacío", lError);
        }

        [Fact]
        public void Lee_los_datos_del_proveedor()
        {
            int lRecs;
            object lOwner = null, lParams = new object[] { "a", "b" };
            Guardar("dspClientes");
            Assert.Equal("dspClientes", g_server.AS_GetProviderNames());
            // The server returns the bytes saved by Guardar and counts one record because a packet
            // exists for the provider.
            Assert.Equal(g_paquete, g_server.AS_GetRecords("dspClientes", -1, out lRecs, 0, null, ref lParams, ref lOwner));
            Assert.Equal(1, lRecs);
            // The server sets the owner data to the params joined by semicolons, so {"a","b"}
            // gives "a;b".
            Assert.Equal("a;b", lOwner);
            Assert.Equal(g_paquete, g_server.AS_RowRequest("dspClientes", g_paquete, 1, ref lOwner));
            // The server answers with the provider name, a colon and the data joined by
            // semicolons.
            Assert.Equal("dspClientes:a;b", g_server.AS_DataRequest("dspClientes", new object[] { "a", "b" }));
        }

        [Fact]
        public void Escribe_los_datos_del_proveedor()
        {
            object lOwner = null, lParams = "";
            // The server returns null here, and the test expects the client to hand back
            // DBNull.Value.
            Assert.Equal(DBNull.Value, Guardar("dspClientes"));
            g_server.AS_Execute("dspClientes", "update clientes", ref lParams, ref lOwner);
            // AS_Execute stores the command text per provider, and AS_GetParams reads it back.
            Assert.Equal("update clientes", g_server.AS_GetParams("dspClientes", ref lOwner));
        }

        [Fact]
        public void Generic_devuelve_lo_del_servidor()
        {
            object lDataOut;
            // The server returns the number of items and echoes the array, so two items give 2.
            Assert.Equal(2, g_server.Generic(new object[] { "a", "b" }, out lDataOut));
            Assert.Equal(new object[] { "a", "b" }, (object[])lDataOut);
        }

        [Fact]
        public void BuscarFechaServidor_devuelve_el_reloj_del_servidor()
        {
            // The one-minute window allows for the time spent on the round trip; client and server
            // read the same machine clock.
            Assert.InRange(g_server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_y_AsignaEmpresa_llegan_al_servidor()
        {
            // There is nothing to read back, so the test passes as long as neither call throws.
            g_server.ActualizarSalidas("NOMINA");
            g_server.AsignaEmpresa(new object[] { "420" });
        }

        [Fact]
        public void BuscarPathProgramaArreglo_da_una_ruta_por_programa()
        {
            object lPaths;
            // Each path is "/kactus/" plus the user type, the program and ".exe"; the params text
            // and the user code do not affect it.
            g_server.BuscarPathProgramaArreglo(new object[] { "NOMINA", "PERSONAL" }, "", "A", "ana", out lPaths);
            Assert.Equal(new object[] { "/kactus/A/NOMINA.exe", "/kactus/A/PERSONAL.exe" }, (object[])lPaths);
        }

        [Fact]
        public void GenerarRMT_devuelve_lo_del_servidor()
        {
            Assert.Equal(3, g_server.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQL_devuelve_la_respuesta_del_servidor()
        {
            object lDataOut;
            string lError;
            Assert.Equal(0, g_server.EjecutarSQL(new object[] { "select 1" }, out lDataOut, out lError));
            Assert.Equal(new object[] { "select 1" }, (object[])lDataOut);
        }
        #endregion
        #region Caminos de error
        [Fact]
        public void Una_falta_del_servidor_es_una_COMException_con_su_mensaje()
        {
            object lDataOut;
            string lError;
            // The server throws a FaultException with this text, and the test expects the same
            // message on the COMException.
            var lEx = Assert.Throws<COMException>(() => g_server.EjecutarSQL(new object[] { "" }, out lDataOut, out lError));
            Assert.Equal("El texto SQL está vacío", lEx.Message);
        }

        [Fact]
        public void Caido_el_servidor_avisa_y_al_volver_ingresa_de_nuevo_y_repite()
        {
            object lDataOut, lOwner = null, lParams = "x";
            string lError;
            int lRecs;
            // Every client logs in on its own channel and is then used for exactly one step after
            // the restart, so each step starts from a channel that has not failed before.
            var lOtros = new[] { new KGnTexpr(), new KGnTexpr(), new KGnTexpr(), new KGnTexpr() };
            Ingresar(g_server, "ana", out lDataOut, out lError);
            foreach (var lServer in lOtros)
            {
                lServer.Set_Appserver("localhost", g_puerto);
                Ingresar(lServer, "ana", out lDataOut, out lError);
            }
            // Closing the host ends the server under all five logged-in clients.
            g_host.Close();

            // With the server down, login still returns 0 and reports the failure through a
            // non-empty lError.
            Assert.Equal(0, Ingresar(lOtros[0], "ana", out lDataOut, out lError));
            Assert.NotEqual("", lError);
            // Other calls throw a COMException whose message contains the timeout text.
            var lEx = Assert.Throws<COMException>(() => lOtros[1].AS_GetProviderNames());
            Assert.Contains("El tiempo de inactividad ha sido superado", lEx.Message);

            // Reopens a new server with empty memory on the same port.
            g_host = KGnTexprServer.Program.Abrir(int.Parse(g_puerto));
            lOtros[2].AS_GetRecords("dspClientes", -1, out lRecs, 0, "", ref lParams, ref lOwner);
            // After the restart the read succeeds, and "x" comes back as the owner data from the
            // new server, so the client logged in again and repeated the read.
            Assert.Equal("x", lOwner);
            // Una escritura que agota el tiempo no se repite: avisa, y el canal nuevo queda listo.
            lEx = Assert.Throws<COMException>(() => lOtros[3].EjecutarSQL(new object[] { "select 1" }, out lDataOut, out lError));
            Assert.Contains("El tiempo de inactividad ha sido superado", lEx.Message);
            // The second call on the same client succeeds without a new Set_Appserver.
            Assert.Equal(0, lOtros[3].EjecutarSQL(new object[] { "select 1" }, out lDataOut, out lError));
            Assert.Equal(new object[] { "select 1" }, (object[])lDataOut);
            // AS_ApplyUpdates through g_server also fails after the restart.
            Assert.Throws<COMException>(() => Guardar("dspClientes"));
            // The empty provider list shows the failed write was not resent to the new server.
            Assert.Equal("", g_server.AS_GetProviderNames());
            lOtros[2].Dispose();
            lOtros[3].Dispose();
        }

        [Fact]
        public void AS_GetRecords_envuelve_DBNull_y_un_valor_solo()
        {
            int lRecs;
            object lOwner = null, lParams = DBNull.Value;
            // An unknown provider gives null. The DBNull params arrive as empty text, so both the
            // joined owner data and the returned params are "".
            Assert.Null(g_server.AS_GetRecords("dspNada", -1, out lRecs, 0, "", ref lParams, ref lOwner));
            Assert.Equal("", lOwner);
            Assert.Equal("", lParams);
            lParams = "x";
            g_server.AS_GetRecords("dspNada", -1, out lRecs, 0, "", ref lParams, ref lOwner);
            // A single value is sent as a one-item array, so the server's join gives just "x".
            Assert.Equal("x", lOwner);
        }

        [Fact]
        public void DBNull_llega_como_un_texto_vacio()
        {
            object lDataOut;
            // DBNull is sent as one empty item, so the server answers with the provider name and a
            // colon.
            Assert.Equal("dspClientes:", g_server.AS_DataRequest("dspClientes", DBNull.Value));
            // Generic counts that one empty item and echoes it back.
            Assert.Equal(1, g_server.Generic(DBNull.Value, out lDataOut));
            Assert.Equal(new object[] { "" }, (object[])lDataOut);
        }

        [Fact]
        public void Dispose_cierra_el_canal()
        {
            // The class Dispose calls g_server.Dispose again after this test, so a second Dispose
            // must not throw.
            g_server.Dispose();
            Assert.Throws<COMException>(() => g_server.BuscarFechaServidor());
        }
        #endregion
    }
}
