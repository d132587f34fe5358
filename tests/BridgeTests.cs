/*
 * Each test starts AppServerService on a loopback port and drives AppServerComWrapper the way a
 * COM client would, checking results, how server faults and wrong payload types surface, and how
 * the bridge behaves when its server restarts or disappears. xUnit creates a new BridgeTests for
 * each test, so each test gets its own port, host and bridge. The host field is replaced whenever
 * the server is restarted, but the port stays fixed, so a restarted server comes back where the
 * bridge's old channel points. AppServerService keeps packets in a static dictionary, so data
 * stored before a restart in the same process can still be read after it.
 */
namespace AppServerBridge.Tests
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using AppServer;
    using Xunit;

    // Each test opens the stand-in application server on a free loopback port and drives the
    // bridge as the COM client does: Set_Appserver first, then ProgramLogin.
    public class BridgeTests : IDisposable
    {
        /// <summary>
        /// Text that a COMException message ends with when a logged-in bridge loses its server for
        /// good; the asserts use EndsWith because other text may come before it.
        /// </summary>
        const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        readonly int port;
        ServiceHost host;
        readonly AppServerComWrapper bridge = new AppServerComWrapper();

        public BridgeTests()
        {
            // Binding to port 0 makes the system pick a free loopback port; the port is read and
            // the listener released so the service host can take it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Connect();
        }

        public void Dispose()
        {
            host.Close();
        }

        void Connect()
        {
            // Opens a new host and also points the bridge at it again, which gives the bridge a
            // fresh channel; LoseServer relies on that.
            host = AppServerService.Open(port);
            bridge.Set_Appserver("127.0.0.1", port.ToString());
        }

        int Login(string user, out object dataOut, out string error)
        {
            // AppServerService's ProgramLogin keeps only the first item as the user and ignores
            // the password.
            return bridge.ProgramLogin(new object[] { user, "secreto" }, out dataOut, out error);
        }

        void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("ana", out dataOut, out error));
        }

        // The server goes away and comes back on the same port; the bridge keeps its old channel.
        void RestartServer()
        {
            host.Close();
            host = AppServerService.Open(port);
        }

        // A fresh logged-in channel whose server then goes away.
        void LoseServer()
        {
            // Closing the current host and reconnecting gives a fresh channel, the login makes its
            // session valid, and the final close leaves that session with no server and no
            // restart.
            host.Close();
            Connect();
            Login();
            host.Close();
        }

        object StorePacket(string provider, string packet)
        {
            int errors;
            object owner = null;
            // AppServerService stores the packet and returns null; test 445 expects the bridge to
            // hand that back as DBNull.
            var result = bridge.AS_ApplyUpdates(provider, packet, -1, out errors, ref owner);
            Assert.Equal(0, errors);
            return result;
        }

        [Fact]
        public void ProgramLogin_ReturnsUserOrServerError()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("ana", out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            // An empty user is refused with code 1 and the server's own error text, not an
            // exception.
            Assert.Equal(1, Login("", out dataOut, out error));
            Assert.Equal("The user is empty", error);
        }

        [Fact]
        public void Generic_SendsPayloadAndDBNullAsEmptyString()
        {
            Login();
            object dataOut;
            Assert.Equal(2, bridge.Generic(new object[] { "a", 7 }, out dataOut));
            Assert.Equal(new object[] { "a", 7 }, (object[])dataOut);
            // A DBNull payload reaches the server as one empty string, so the server echoes {""}
            // and returns its length, 1.
            Assert.Equal(1, bridge.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsServerDate()
        {
            Login();
            // A one-minute window either side allows for the time between the server reading its
            // clock and the assert.
            Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void CustomCalls_ReachServerAndBringBackItsAnswer()
        {
            Login();
            object dataOut;
            bridge.BuscarPathProgramaArreglo(new object[] { "nomina", "rmt" }, "?x", "admin", "ana", out dataOut);
            Assert.Equal(new object[] { "/admin/ana/nomina.exe?x", "/admin/ana/rmt.exe?x" }, (object[])dataOut);
            Assert.Equal(2, bridge.GenerarRMT(new object[] { "r1", "r2" }));
            bridge.ActualizarSalidas("S1");
            bridge.AsignaEmpresa(new object[] { "E1" });
            // The FaultException text raised on the server becomes the Message of the COMException
            // seen by the caller.
            Assert.Equal("ActualizarSalidas needs a value", Assert.Throws<COMException>(() => bridge.ActualizarSalidas("")).Message);
            Assert.Equal("AsignaEmpresa needs a value", Assert.Throws<COMException>(() => bridge.AsignaEmpresa(new object[] { "" })).Message);
        }

        [Fact]
        public void ReturnCodeCalls_BringBackCodeDataAndError()
        {
            Login();
            object dataOut;
            string error;
            Assert.Equal(0, bridge.EjecutarSQL(new object[] { "SELECT 1", "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1", "ana" }, (object[])dataOut);
            Assert.Equal(0, bridge.Progreso(new object[] { "p1" }, out dataOut, out error));
            Assert.Equal(new object[] { "p1" }, (object[])dataOut);
            Assert.Equal("", error);
            // Answer turns an empty first item into return code 1 plus an error text, so Procesar
            // fails without throwing.
            Assert.Equal(1, bridge.Procesar(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Procesar needs a value", error);
        }

        [Fact]
        public void ProviderCalls_StoreReadAndAnswer()
        {
            Login();
            Assert.Equal(DBNull.Value, StorePacket("clientes", "packet-1"));
            int records;
            object parameters = DBNull.Value, owner = null;
            Assert.Equal("packet-1", bridge.AS_GetRecords("clientes", -1, out records, 0, null, ref parameters, ref owner));
            // AppServerService never assigns Params, so the DBNull that becomes "" here is changed
            // on the bridge's side.
            Assert.Equal("", parameters);
            Assert.Contains("clientes", ((string)bridge.AS_GetProviderNames()).Split(','));
            Assert.Equal("Params of clientes", bridge.AS_GetParams("clientes", ref owner));
            // DBNull Data is counted as one item: the server returns Data.Length, which is 1.
            Assert.Equal(1, bridge.AS_DataRequest("clientes", DBNull.Value));
            Assert.Equal("row-1", bridge.AS_RowRequest("clientes", "row-1", 1, ref owner));
            parameters = "p";
            bridge.AS_Execute("clientes", "UPDATE x", ref parameters, ref owner);
            Assert.Equal("clientes: UPDATE x", parameters);
        }

        [Fact]
        public void ServerFault_ReachesCallerAsComExceptionWithItsText()
        {
            object dataOut;
            // Before ProgramLogin the session has no user, so RequireLogin faults every other
            // call.
            Assert.Equal("The session has not logged in", Assert.Throws<COMException>(() => bridge.Generic(new object[] { "a" }, out dataOut)).Message);
            Login();
            int records;
            object parameters = "", owner = null;
            Assert.Equal("Provider 'nadie' has no data", Assert.Throws<COMException>(() => bridge.AS_GetRecords("nadie", -1, out records, 0, "", ref parameters, ref owner)).Message);
        }

        [Fact]
        public void WrongPayloadType_CustomCallsThrowComException_DataRequestThrowsInvalidCast()
        {
            Login();
            object dataOut;
            string error;
            // A payload that is not an object[] gives a COMException on the custom calls, while
            // AS_DataRequest lets an InvalidCastException through.
            Assert.Throws<COMException>(() => bridge.Generic("a", out dataOut));
            Assert.Throws<COMException>(() => bridge.EjecutarSQL("a", out dataOut, out error));
            Assert.Throws<COMException>(() => bridge.ProgramLogin("a", out dataOut, out error));
            Assert.Throws<InvalidCastException>(() => bridge.AS_DataRequest("clientes", "a"));
        }

        [Fact]
        public void LostConnection_ServerBack_ReconnectsAndReplaysLogin()
        {
            Login();
            StorePacket("pedidos", "packet-2");
            object dataOut, parameters = "", owner = null;
            string error;
            int records;
            RestartServer();
            // The restarted server opens a new session whose user is null, yet the call succeeds,
            // so these asserts expect the bridge to reconnect and log in again before retrying;
            // packet-2 survives because the packets are static.
            Assert.Equal("packet-2", bridge.AS_GetRecords("pedidos", -1, out records, 0, "", ref parameters, ref owner));
            RestartServer();
            Assert.Equal(0, bridge.EjecutarSQL(new object[] { "SELECT 2" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 2" }, (object[])dataOut);
            RestartServer();
            Assert.Equal(0, bridge.Progreso(new object[] { "p2" }, out dataOut, out error));
            Assert.Equal(new object[] { "p2" }, (object[])dataOut);
        }

        [Fact]
        public void LostConnection_ServerGone_ReportsOrThrowsInactivity()
        {
            object dataOut;
            string error;
            // With the server gone, ProgramLogin returns 1, sets dataOut to the integer 0 rather
            // than an array, and fills in error.
            LoseServer();
            Assert.Equal(1, Login("ana", out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
            // Procesar reports the lost server with return code 0, dataOut of 0 and a non-empty
            // error.
            LoseServer();
            Assert.Equal(0, bridge.Procesar(new object[] { "p" }, out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
            // Calls without an error out-parameter, such as Generic and AS_GetProviderNames, throw
            // instead.
            LoseServer();
            Assert.EndsWith(Inactivity, Assert.Throws<COMException>(() => bridge.Generic(new object[] { "a" }, out dataOut)).Message);
            LoseServer();
            Assert.EndsWith(Inactivity, Assert.Throws<COMException>(() => bridge.AS_GetProviderNames()).Message);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            Login();
            // After Dispose the channel is closed, so a later call throws a COMException even
            // though the server is still up.
            bridge.Dispose();
            object dataOut;
            Assert.Throws<COMException>(() => bridge.Generic(new object[] { "a" }, out dataOut));
        }
    }
}
