/*
 * Runs the KNmCudis client calls against the stub KNmCudisWCF server, which is hosted in this
 * process over net.tcp on loopback. Each test checks the values the stub computes and how the
 * client converts arguments, results and server faults. xUnit builds a new instance for each test,
 * so each test gets its own port, host and client, and its server session starts with no user.
 * Most tests call Login first, because the stub rejects every other call before ProgramLogin.
 * Reiniciar replaces the host on the same port, which drops the server session while the client
 * keeps its address; the reconnection tests rely on this.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmCudisBD.Tests
{
    public class KNmCudisTests : IDisposable
    {
        int g_puerto;
        ServiceHost g_host;
        KNmCudis g_cudis = new KNmCudis();

        public KNmCudisTests()
        {
            // Binding to port 0 lets the OS choose a free port. The listener is then stopped so
            // that the stub host can open on that port number.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            g_puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            g_host = KNmCudisWCF.KNmCudisWCF.Abrir(g_puerto);
            g_cudis.Set_Appserver("localhost:" + g_puerto, "KNmCudisWCF");
        }

        /// <summary>
        /// xUnit calls this after every test, including tests that already disposed the client or
        /// aborted the host, so the client's Dispose is expected to survive a second call and a
        /// missing server.
        /// </summary>
        public void Dispose()
        {
            g_cudis.Dispose();
            g_host.Abort();
        }

        void Login()
        {
            object datos;
            string error;
            Assert.Equal(0, g_cudis.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
        }

        void Reiniciar()
        {
            // Closing and reopening on the same port gives a new server instance with no logged-in
            // user, while the client still points at the same address.
            g_host.Close();
            g_host = KNmCudisWCF.KNmCudisWCF.Abrir(g_puerto);
        }

        [Fact]
        public void IniciaSesion()
        {
            object datos;
            string error;
            // An empty first element is the only case the stub rejects. It answers with result 1
            // and this message.
            Assert.Equal(1, g_cudis.ProgramLogin(new object[] { "" }, out datos, out error));
            Assert.Equal("Usuario no valido", error);
            Assert.Equal(0, g_cudis.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal(new object[] { "Bienvenido ana", 2 }, datos);
        }

        [Fact]
        public void EscribePorProveedor()
        {
            Login();
            object owner = "";
            int errores;
            // The stub returns null from AS_ApplyUpdates, and the test expects the caller to
            // receive DBNull.Value.
            Assert.Equal(DBNull.Value, g_cudis.AS_ApplyUpdates("clientes", new byte[] { 1, 2 }, -1, out errores, ref owner));
            Assert.Equal(0, errores);
            object parametros = 7;
            // The stub stores Params under the provider name and sets OwnerData to the command
            // text, so AS_GetParams then returns 7.
            g_cudis.AS_Execute("clientes", "update clientes", ref parametros, ref owner);
            Assert.Equal("update clientes", owner);
            Assert.Equal(7, g_cudis.AS_GetParams("clientes", ref owner));
        }

        [Fact]
        public void LeePorProveedor()
        {
            Login();
            object owner = "";
            int registros;
            g_cudis.AS_ApplyUpdates("clientes", new byte[] { 1, 2 }, -1, out registros, ref owner);
            Assert.Equal("clientes", g_cudis.AS_GetProviderNames());
            object parametros = new object[] { "a", 3 };
            // The delta stored by AS_ApplyUpdates comes back as the record packet with RecsOut 1.
            // OwnerData becomes the trimmed command, a bar and the joined params: select|a,3.
            Assert.Equal(new byte[] { 1, 2 }, g_cudis.AS_GetRecords("clientes", -1, out registros, 0, "select", ref parametros, ref owner));
            Assert.Equal(1, registros);
            Assert.Equal("select|a,3", owner);
            // Only AS_Execute stores params, and this session has not called it, so the lookup
            // finds nothing.
            Assert.Null(g_cudis.AS_GetParams("clientes", ref owner));
            Assert.Equal(new byte[] { 1, 2 }, g_cudis.AS_RowRequest("clientes", "fila", 1, ref owner));
            Assert.Equal("fila", owner);
            Assert.Equal("clientes:a,b", g_cudis.AS_DataRequest("clientes", new object[] { "a", "b" }));
        }

        [Fact]
        public void GetRecordsNormalizaLaPeticion()
        {
            Login();
            object owner = "";
            object parametros = DBNull.Value;
            int registros;
            // The stub trims CommandText and joins Params, so the expected "|" shows that a null
            // command reaches it as empty text and DBNull as params that join to nothing. The
            // client then hands Params back as an empty string.
            Assert.Null(g_cudis.AS_GetRecords("clientes", -1, out registros, 0, null, ref parametros, ref owner));
            Assert.Equal("|", owner);
            Assert.Equal("", parametros);
            parametros = 5;
            // A single non-array value is expected to arrive wrapped so that it joins to 5, which
            // gives |5.
            g_cudis.AS_GetRecords("clientes", -1, out registros, 0, null, ref parametros, ref owner);
            Assert.Equal("|5", owner);
            Assert.Equal("", parametros);
        }

        [Fact]
        public void DBNullViajaComoTextoVacio()
        {
            Login();
            object datos;
            Assert.Equal(0, g_cudis.Generic(DBNull.Value, out datos));
            // The stub puts the user and the company (empty until AsignaEmpresa) first, so the
            // third element, an empty string, is the DBNull argument sent as empty text.
            Assert.Equal(new object[] { "ana", "", "" }, datos);
            Assert.Equal("clientes:", g_cudis.AS_DataRequest("clientes", DBNull.Value));
        }

        [Fact]
        public void Generic()
        {
            Login();
            object datos;
            Assert.Equal(0, g_cudis.Generic(new object[] { "consulta", 4 }, out datos));
            Assert.Equal(new object[] { "ana", "", "consulta", 4 }, datos);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            Login();
            // The stub returns its own clock, and it runs in this process, so a one-minute window
            // around local time is enough.
            Assert.InRange(g_cudis.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasYFallasDelServidor()
        {
            // Before login the stub throws a fault whose text names ProgramLogin. The client is
            // expected to raise server faults as a COMException that carries the fault message.
            Assert.Contains("ProgramLogin", Assert.Throws<COMException>(() => g_cudis.ActualizarSalidas("P01")).Message);
            Login();
            g_cudis.ActualizarSalidas("P01");
            Assert.Equal("Codigo de programa vacio", Assert.Throws<COMException>(() => g_cudis.ActualizarSalidas("")).Message);
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            Login();
            object rutas;
            g_cudis.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "", "A", "ana", out rutas);
            // Each program code p becomes /type/user/p, here /A/ana/P01. The stub ignores
            // pStParams.
            Assert.Equal(new object[] { "/A/ana/P01", "/A/ana/P02" }, rutas);
        }

        [Fact]
        public void GenerarRMT()
        {
            Login();
            // The stub returns the number of elements sent.
            Assert.Equal(3, g_cudis.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresa()
        {
            Login();
            g_cudis.AsignaEmpresa(new object[] { "EMP01" });
            object datos;
            g_cudis.Generic(new object[] { }, out datos);
            // The assigned company replaces the empty default as the second element that Generic
            // returns.
            Assert.Equal(new object[] { "ana", "EMP01" }, datos);
        }

        [Fact]
        public void EjecutarSQL()
        {
            Login();
            object datos;
            string error;
            Assert.Equal(0, g_cudis.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            Assert.Equal(new object[] { "ana", "", "select 1" }, datos);
            Assert.Equal(1, g_cudis.EjecutarSQL(new object[] { "" }, out datos, out error));
            Assert.Equal("Sentencia SQL vacia", error);
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            Login();
            g_cudis.Dispose();
            // After Dispose, a call is expected to fail with a COMException rather than reconnect.
            Assert.Throws<COMException>(() => g_cudis.GenerarRMT(new object[] { }));
        }

        [Fact]
        public void ReconectaConElPrimerLogin()
        {
            Login();
            Reiniciar();
            object datos;
            string error;
            // The restarted host has no logged-in user, yet the call succeeds with ana in the
            // data. So the client is expected to log in again with the earlier credentials and
            // retry the call.
            Assert.Equal(0, g_cudis.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            Assert.Equal(new object[] { "ana", "", "select 1" }, datos);
            Reiniciar();
            object owner = "";
            object parametros = DBNull.Value;
            int registros;
            Assert.Null(g_cudis.AS_GetRecords("clientes", -1, out registros, 0, "", ref parametros, ref owner));
            Reiniciar();
            // After a third restart the test expects an error that mentions inactividad instead of
            // a recovery. None of the stub's messages contain that word, so it comes from the
            // client.
            COMException error2 = Assert.Throws<COMException>(() => g_cudis.Generic(new object[] { "x" }, out datos));
            Assert.Contains("inactividad", error2.Message);
        }

        [Fact]
        public void ReconexionRechazada()
        {
            Login();
            object datos;
            string error;
            // The rejected login leaves the server session logged in as ana, because the stub only
            // sets the user when a login succeeds.
            Assert.Equal(1, g_cudis.ProgramLogin(new object[] { "" }, out datos, out error));
            Reiniciar();
            // After the restart, the replayed login carries the empty user of the rejected call,
            // so the server's rejection text becomes the COMException message.
            COMException falla = Assert.Throws<COMException>(() => g_cudis.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            Assert.Equal("Usuario no valido", falla.Message);
        }

        [Fact]
        public void DisposeSinServidor()
        {
            Login();
            // The host is gone before Dispose, and the test passes only if closing the client does
            // not throw.
            g_host.Abort();
            g_cudis.Dispose();
        }
    }
}
