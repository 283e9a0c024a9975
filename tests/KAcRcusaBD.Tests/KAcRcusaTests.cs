using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KAcRcusaBD.Tests
{
    /// <summary>
    /// KAcRcusa used as a COM client does: Set_Appserver, ProgramLogin, then the calls, against
    /// the stand-in server. One class, so that the tests that end the server run alone.
    /// </summary>
    public class KAcRcusaTests : IClassFixture<AppServerFixture>
    {
        /// <summary>
        /// The restart test expects this text at the end of the COMException message.
        /// </summary>
        const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        readonly AppServerFixture server;

        public KAcRcusaTests(AppServerFixture server)
        {
            this.server = server;
        }

        KAcRcusa Connect()
        {
            var client = new KAcRcusa();
            client.Set_Appserver("127.0.0.1", server.Port);
            return client;
        }

        KAcRcusa Login()
        {
            var client = Connect();
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana" }, out object dataOut, out string error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            return client;
        }

        [Fact]
        public void ProgramLogin_RefusesAnEmptyUser()
        {
            var client = Login();
            Assert.Equal(1, client.ProgramLogin(new object[] { "" }, out object dataOut, out string error));
            Assert.Empty((object[])dataOut);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void ProgramLogin_WithNothingListening_ReturnsZeroAndTheExceptionText()
        {
            var client = new KAcRcusa();
            // The port's listener was stopped, so nothing answers there. The test expects a 0
            // result, a dataOut of 0 and an error text that names the address.
            string port = AppServerFixture.FreePort();
            client.Set_Appserver("127.0.0.1", port);
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana" }, out object dataOut, out string error));
            Assert.Equal(0, dataOut);
            Assert.Contains("127.0.0.1:" + port, error);
        }

        [Fact]
        public void Calls_GiveTheServersAnswersForTheirInputs()
        {
            var client = Login();
            // Generic echoes its input and returns its length, so two items give 2, and GenerarRMT
            // with three items gives 3.
            Assert.Equal(2, client.Generic(new object[] { "a", 7 }, out object dataOut));
            Assert.Equal(new object[] { "a", 7 }, dataOut);
            Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));
            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            client.ActualizarSalidas("NOM01");
            client.AsignaEmpresa(new object[] { "01" });
            client.BuscarPathProgramaArreglo(new object[] { "NOM01" }, "p", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "NOM01", "p", "A", "ana" }, dataOut);
            Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out string error));
            Assert.Equal(new object[] { "SELECT 1" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void EjecutarSQL_BeforeAnyLogin_IsRefused()
        {
            Assert.Equal(1, Connect().EjecutarSQL(new object[] { "SELECT 1" }, out object dataOut, out string error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_WithoutAnArray_ThrowsTheCastAsCOMException()
        {
            var client = Login();
            // Here a string is passed where an array is expected. The message should start with
            // the exception's type name followed by two spaces.
            var ex = Assert.Throws<COMException>(() => client.BuscarPathProgramaArreglo("NOM01", "", "", "", out object dataOut));
            Assert.StartsWith("System.InvalidCastException  ", ex.Message);
        }

        [Fact]
        public void ProviderCalls_GiveTheServersAnswers()
        {
            var client = Login();
            object parameters = new object[] { 1, 2 }, ownerData = null;
            Assert.Equal(new object[] { "Clientes", "SELECT", 10 },
                client.AS_GetRecords("Clientes", 10, out int recsOut, 0, "SELECT", ref parameters, ref ownerData));
            Assert.Equal(2, recsOut);
            Assert.Equal("", parameters);

            parameters = DBNull.Value;
            Assert.Equal(new object[] { "Clientes", "", -1 },
                client.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(1, recsOut);
            Assert.Equal(new object[] { "" }, client.AS_DataRequest("Clientes", DBNull.Value));

            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("Clientes", new object[] { 1 }, 0, out int errorCount, ref ownerData));
            Assert.Equal(0, errorCount);

            // ownerData is reset before each call, so the check sees only what that call set.
            ownerData = null;
            Assert.Equal(new object[] { "Pedidos" }, client.AS_GetParams("Pedidos", ref ownerData));
            Assert.Equal("Pedidos", ownerData);
            ownerData = null;
            Assert.Equal("fila", client.AS_RowRequest("Clientes", "fila", 0, ref ownerData));
            Assert.Equal("Clientes", ownerData);
            ownerData = null;
            client.AS_Execute("Pedidos", "UPDATE", ref parameters, ref ownerData);
            Assert.Equal(new object[] { "UPDATE" }, parameters);
            Assert.Equal("Pedidos", ownerData);

            Assert.Equal("Clientes,Pedidos", client.AS_GetProviderNames());
        }

        [Fact]
        public void AfterTheServerRestarts_GenericFails_AndEjecutarSQLReconnectsWithTheLogin()
        {
            var client = Login();
            // The restart drops the session, so Generic is expected to fail with the inactivity
            // text. EjecutarSQL then succeeds only if the client logs in again, because a new
            // session has no user.
            server.Restart();
            var ex = Assert.Throws<COMException>(() => client.Generic(new object[] { 1 }, out object dataOut));
            Assert.EndsWith(Inactividad, ex.Message);
            Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 1" }, out object sqlOut, out string error));
            Assert.Equal(new object[] { "SELECT 1" }, sqlOut);
        }

        [Fact]
        public void Dispose_ClosesTheChannel_AndAbortsAFaultedOne()
        {
            var client = Login();
            client.Dispose();
            Assert.Throws<COMException>(() => client.Generic(new object[] { 1 }, out object dataOut));

            // The first call after the drop finds the session closed by the server; the second
            // one faults the channel.
            client = Login();
            // After the drop, both calls must throw, and Dispose must still return even though the
            // channel has faulted.
            server.Restart();
            Assert.Throws<COMException>(() => client.Generic(new object[] { 1 }, out object dataOut));
            Assert.Throws<COMException>(() => client.Generic(new object[] { 1 }, out object dataOut));
            client.Dispose();
        }
    }
}
