/*
 * Drives KNmDcado through its IDataBridge and Midas.IAppServer views against ServidorAplicacion.
 * xUnit builds a new instance per test, so each test has its own host on its own loopback port.
 * The server logs every call to the console, and the constructor sends that output into g_salida
 * so tests can check calls that return nothing. Console.SetOut is process-wide, so the assembly
 * turns parallel tests off. ReiniciarServidor drops the server side of a session that the client
 * still holds.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using AppServer;
using KNmDcadoBD;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
namespace KNmDcadoBD.Tests
{
    /// <summary>
    /// Drives KNmDcado as the COM client does, against the stand-in server hosted on a loopback
    /// port of its own for each test.
    /// </summary>
    public class KNmDcadoTests : IDisposable
    {
        /// <summary>
        /// A COMException message is expected to end with this text when a call made after a server
        /// restart does not reconnect.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private readonly int g_puerto = PuertoLibre();
        private readonly StringWriter g_salida = new StringWriter();
        private readonly KNmDcado g_dcado = new KNmDcado();
        private ServiceHost g_host;
        private object g_datos;
        private string g_error;
        private object g_dueno;

        public KNmDcadoTests()
        {
            // The output is redirected before the host opens, so even the first call the server
            // logs lands in g_salida.
            Console.SetOut(g_salida);
            g_host = ServidorAplicacion.Iniciar(g_puerto);
        }

        public void Dispose()
        {
            g_dcado.Dispose();
            g_host.Abort();
        }

        private static int PuertoLibre()
        {
            // Binding port 0 lets the OS pick a free loopback port. The listener is stopped at
            // once so that ServidorAplicacion.Iniciar can bind the same number.
            TcpListener lEscucha = new TcpListener(IPAddress.Loopback, 0);
            lEscucha.Start();
            int lPuerto = ((IPEndPoint)lEscucha.LocalEndpoint).Port;
            lEscucha.Stop();
            return lPuerto;
        }

        private IDataBridge Conectar()
        {
            IDataBridge lPuente = g_dcado;
            lPuente.Set_Appserver("localhost", g_puerto.ToString());
            Assert.Equal(0, lPuente.ProgramLogin(new object[] { "ana", "clave" }, out g_datos, out g_error));
            return lPuente;
        }

        private void ReiniciarServidor()
        {
            // Abort ends every session at once. The new host on the same port has seen no
            // ProgramLogin, so the client's next call fails in Recibir unless the client logs in
            // again.
            g_host.Abort();
            g_host = ServidorAplicacion.Iniciar(g_puerto);
        }

        [Fact]
        public void ConectaEIniciaSesion()
        {
            IDataBridge lPuente = Conectar();
            Assert.Equal(new object[] { "ana" }, (object[])g_datos);
            // Pointing the client at the server again is expected to close the previous session.
            // The service instance's Dispose then prints "Fin de sesión", which the test waits up
            // to 5000 ms to see.
            lPuente.Set_Appserver("localhost", g_puerto.ToString());
            Assert.True(SpinWait.SpinUntil(() => g_salida.ToString().Contains("Fin de sesión"), 5000));

            Assert.Equal(1, lPuente.ProgramLogin(new object[] { "", "clave" }, out g_datos, out g_error));
            Assert.Equal("Usuario vacío", g_error);

            // With no host listening, ProgramLogin is still expected to return 0, but with 0 as
            // the data and a non-empty error. Callers must therefore check the error text, not the
            // return code.
            g_host.Abort();
            Assert.Equal(0, lPuente.ProgramLogin(new object[] { "ana", "clave" }, out g_datos, out g_error));
            Assert.Equal(0, g_datos);
            Assert.NotEmpty(g_error);
        }

        [Fact]
        public void LeeDeLosProveedores()
        {
            Conectar();
            Midas.IAppServer lServidor = g_dcado;
            int lRegistros;
            object lParams = DBNull.Value;
            // The expected result is {"dspEmpleados", "", ""} with one record. Since RecsOut is
            // Params.Length, this means the null text reached the server as "" and the DBNull
            // params as {""}. The ref params are expected to come back as "".
            object lFilas = lServidor.AS_GetRecords("dspEmpleados", -1, out lRegistros, 0, null, ref lParams, ref g_dueno);
            Assert.Equal(new object[] { "dspEmpleados", "", "" }, (object[])lFilas);
            Assert.Equal(1, lRegistros);
            Assert.Equal("", lParams);

            Assert.Equal("dspCargos", lServidor.AS_GetParams("dspCargos", ref g_dueno));
            Assert.Equal(7, lServidor.AS_RowRequest("dspCargos", 7, 1, ref g_dueno));
            // ServidorAplicacion keeps provider names in a static list that survives sessions and
            // hosts. The test uses Contains because earlier tests in the same process may have
            // added other names.
            object[] lProveedores = (object[])lServidor.AS_GetProviderNames();
            Assert.Contains("dspEmpleados", lProveedores);
            Assert.Contains("dspCargos", lProveedores);

            // DBNull.Value as Data reaches the server as {""} and is echoed back. An int is
            // expected to fail as InvalidCastException rather than as a COMException.
            Assert.Equal(new object[] { "" }, (object[])lServidor.AS_DataRequest("dspCargos", DBNull.Value));
            Assert.Throws<InvalidCastException>(() => lServidor.AS_DataRequest("dspCargos", 5));
        }

        [Fact]
        public void EscribeEnLosProveedores()
        {
            Conectar();
            Midas.IAppServer lServidor = g_dcado;
            int lErrores;
            Assert.Equal(DBNull.Value, lServidor.AS_ApplyUpdates("dspEmpleados", new object[] { 1 }, 0, out lErrores, ref g_dueno));
            Assert.Equal(0, lErrores);

            object lParams = new object[] { 2 };
            lServidor.AS_Execute("dspNomina", "delete from nomina", ref lParams, ref g_dueno);
            // AS_Execute returns nothing, so the server's log is the check. Proveedor puts the
            // provider name first and Texto wraps nested arrays in braces.
            Assert.Contains("AS_Execute {dspNomina, delete from nomina, {2}}", g_salida.ToString());
        }

        [Fact]
        public void LlamaALosMetodosDelPuente()
        {
            IDataBridge lPuente = Conectar();
            Assert.Equal(2, lPuente.Generic(new object[] { "a", 1 }, out g_datos));
            Assert.Equal(new object[] { "a", 1 }, (object[])g_datos);
            // The server runs in this process and answers with DateTime.Now, so its date falls
            // within the client's last minute.
            Assert.InRange(lPuente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now);
            lPuente.ActualizarSalidas("NM001");
            Assert.Contains("ActualizarSalidas {NM001}", g_salida.ToString());
            lPuente.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "x=1", "A", "ana", out g_datos);
            Assert.Equal(new object[] { "A/ana/NM001?x=1", "A/ana/NM002?x=1" }, (object[])g_datos);
            Assert.Equal(3, lPuente.GenerarRMT(new object[] { 1, 2, 3 }));
            lPuente.AsignaEmpresa(new object[] { "01" });
            Assert.Contains("AsignaEmpresa {01}", g_salida.ToString());
            Assert.Equal(0, lPuente.EjecutarSQL(new object[] { "select 1" }, out g_datos, out g_error));
            Assert.Equal(new object[] { "select 1" }, (object[])g_datos);
            Assert.Equal("", g_error);
        }

        [Fact]
        public void ReconectaSoloDondeSuCodigoLoDice()
        {
            IDataBridge lPuente = Conectar();
            Midas.IAppServer lServidor = g_dcado;
            // After a restart, EjecutarSQL, and below AS_GetRecords, are expected to reconnect and
            // log in again without help from the caller.
            ReiniciarServidor();
            Assert.Equal(0, lPuente.EjecutarSQL(new object[] { "select 1" }, out g_datos, out g_error));

            ReiniciarServidor();
            int lRegistros;
            object lParams = new object[] { 4 };
            Assert.Equal(new object[] { "dspEmpleados", "select", 4 },
                (object[])lServidor.AS_GetRecords("dspEmpleados", -1, out lRegistros, 0, "select", ref lParams, ref g_dueno));

            ReiniciarServidor();
            // Generic does not reconnect, so its call after the restart fails with the inactivity
            // text. AS_Execute fails the same way.
            COMException lError = Assert.Throws<COMException>(() => lPuente.Generic(new object[] { 1 }, out g_datos));
            Assert.EndsWith(Inactividad, lError.Message);
            Assert.Throws<COMException>(() => lServidor.AS_Execute("dspNomina", "", ref lParams, ref g_dueno));
        }

        [Fact]
        public void ReconexionConSesionRechazadaLanzaCOMException()
        {
            IDataBridge lPuente = Conectar();
            // The rejected login leaves the server session logged in as "ana", because the server
            // keeps its user when a login fails. After the restart, the client's automatic login
            // uses the empty user from this last attempt. That surfaces the server's "Usuario
            // vacío" as the COMException message.
            Assert.Equal(1, lPuente.ProgramLogin(new object[] { "", "clave" }, out g_datos, out g_error));
            ReiniciarServidor();
            COMException lError = Assert.Throws<COMException>(() => lPuente.EjecutarSQL(new object[] { "select 1" }, out g_datos, out g_error));
            Assert.Equal("Usuario vacío", lError.Message);
        }

        [Fact]
        public void FallaDelServidorLlegaComoCOMException()
        {
            // No ProgramLogin is made, so Recibir throws a FaultException. Its text is expected to
            // arrive unchanged as the COMException message.
            g_dcado.Set_Appserver("localhost", g_puerto.ToString());
            COMException lError = Assert.Throws<COMException>(() => g_dcado.Generic(new object[] { 1 }, out g_datos));
            Assert.Equal("La sesión no ha iniciado: llame primero a ProgramLogin", lError.Message);
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            IDataBridge lPuente = Conectar();
            // After Dispose, calls are expected to fail with a COMException whose message begins
            // with the ObjectDisposedException type name.
            g_dcado.Dispose();
            COMException lError = Assert.Throws<COMException>(() => lPuente.GenerarRMT(new object[] { 1 }));
            Assert.StartsWith(typeof(ObjectDisposedException).FullName, lError.Message);

            // Disposing a KNmDcado on which Set_Appserver was never called must not throw.
            new KNmDcado().Dispose();
        }
    }
}
