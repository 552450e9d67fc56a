/*
 * xUnit tests that drive a real KNmCtcov client against a KNmCtcovServicio host over net.tcp. The
 * constructor picks a free loopback port and opens one host per test, and Dispose aborts it.
 * Conectar returns a client that has already called ProgramLogin, and that login fails when the
 * password is empty. CaerSesiones restarts the host so that existing sessions are lost. The tests
 * check the values the server echoes back, how server faults reach the caller as COMException, and
 * which calls the client recovers after a dropped session.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmCtcovBD;
using KNmCtcovServer;
using Xunit;

namespace KNmCtcovBD.Tests
{
    // Cada prueba abre el servidor suplente en su propio puerto de loopback y llama al KNmCtcov real
    public class KNmCtcovTests : IDisposable
    {
        /// <summary>
        /// These are the provider names the host is opened with. AS_GetProviderNames must return
        /// them as "Empleados,Nomina", and a provider call with any other name faults.
        /// </summary>
        private static readonly string[] g_proveedores = { "Empleados", "Nomina" };
        private int g_puerto;
        private ServiceHost g_host;

        public KNmCtcovTests()
        {
            // Binding to port 0 lets the system choose a free loopback port. The listener is
            // stopped at once so the WCF host can take that port.
            TcpListener l_libre = new TcpListener(IPAddress.Loopback, 0);
            l_libre.Start();
            g_puerto = ((IPEndPoint)l_libre.LocalEndpoint).Port;
            l_libre.Stop();
            g_host = KNmCtcovServicio.Abrir(g_puerto, g_proveedores);
        }

        public void Dispose()
        {
            // Abort ends the host and its open sessions at once, without the graceful close that
            // Close performs. Clients created by a test are never closed.
            g_host.Abort();
        }

        private KNmCtcov Conectar(string pUsuario, string pClave)
        {
            KNmCtcov l_servidor = new KNmCtcov();
            l_servidor.Set_Appserver("net.tcp://localhost:" + g_puerto, "KNmCtcovWCF");
            object l_data_out;
            string l_error;
            // The login result is ignored. An empty password therefore gives a client whose
            // session has no user, and the fault tests rely on that.
            l_servidor.ProgramLogin(new object[] { pUsuario, pClave }, out l_data_out, out l_error);
            return l_servidor;
        }

        // Cierra el servidor y lo abre otra vez en el mismo puerto: las sesiones abiertas se pierden
        private void CaerSesiones()
        {
            // KNmCtcovServicio is PerSession, so the new host keeps no instance holding the
            // earlier users or company.
            g_host.Close();
            g_host = KNmCtcovServicio.Abrir(g_puerto, g_proveedores);
        }

        [Fact]
        public void ProgramLogin_DevuelveUsuarioYSesion_OElError()
        {
            KNmCtcov l_servidor = new KNmCtcov();
            l_servidor.Set_Appserver("net.tcp://localhost:" + g_puerto, "KNmCtcovWCF");
            object l_data_out;
            string l_error;
            // An empty password fails the server's check. The call returns 1 with the error text,
            // and no user is stored for the session.
            Assert.Equal(1, l_servidor.ProgramLogin(new object[] { "ana", "" }, out l_data_out, out l_error));
            Assert.Equal("Usuario o clave no válidos", l_error);
            Assert.Equal(0, l_servidor.ProgramLogin(new object[] { "ana", "secreto" }, out l_data_out, out l_error));
            object[] l_datos = (object[])l_data_out;
            Assert.Equal("ana", l_datos[0]);
            // The second element is the WCF session id, which the test expects to start with
            // urn:uuid:.
            Assert.StartsWith("urn:uuid:", (string)l_datos[1]);
        }

        [Theory]
        [InlineData("Generic")]
        [InlineData("EjecutarSQL")]
        [InlineData("Procesar")]
        [InlineData("Progreso")]
        [InlineData("ProcesarWeb")]
        public void Operacion_DevuelveSusValoresYElUsuario(string pOperacion)
        {
            KNmCtcov l_servidor = Conectar("ana", "secreto");
            object[] l_valores = { "SELECT * FROM EMPLEADOS", 7 };
            object l_data_out = null;
            string l_error = "";
            int l_result = 0;
            switch (pOperacion)
            {
                case "Generic": l_result = l_servidor.Generic(l_valores, out l_data_out); break;
                case "EjecutarSQL": l_result = l_servidor.EjecutarSQL(l_valores, out l_data_out, out l_error); break;
                case "Procesar": l_result = l_servidor.Procesar(l_valores, out l_data_out, out l_error); break;
                case "Progreso": l_result = l_servidor.Progreso(l_valores, out l_data_out, out l_error); break;
                case "ProcesarWeb": l_result = l_servidor.ProcesarWeb(l_valores, out l_data_out, out l_error); break;
            }
            // The server returns the count of values sent, here 2. It echoes the operation name,
            // the user, the company and then the values. The company is null because AsignaEmpresa
            // was not called, and each of these calls leaves the error text empty.
            Assert.Equal(2, l_result);
            Assert.Equal(new object[] { pOperacion, "ana", null, "SELECT * FROM EMPLEADOS", 7 }, (object[])l_data_out);
            Assert.Equal("", l_error);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaHoraDelServidor()
        {
            KNmCtcov l_servidor = Conectar("ana", "secreto");
            // Server and test run on the same machine, so one minute either way covers the round
            // trip.
            Assert.InRange(l_servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveElProgramaYLosParametros()
        {
            KNmCtcov l_servidor = Conectar("ana", "secreto");
            object l_data_out;
            l_servidor.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "p=1", "A", "ana", out l_data_out);
            // After the usual operation, user and null company come the program array, then the
            // parameters, the user type and the user code.
            Assert.Equal(new object[] { "BuscarPathProgramaArreglo", "ana", null, "NM001", "NM002", "p=1", "A", "ana" }, (object[])l_data_out);
        }

        [Fact]
        public void GenerarRMT_DevuelveCuantosValoresRecibio()
        {
            KNmCtcov l_servidor = Conectar("ana", "secreto");
            // GenerarRMT returns only the number of values it received, here 3.
            Assert.Equal(3, l_servidor.GenerarRMT(new object[] { "NM001", "2026", 12 }));
        }

        [Fact]
        public void AsignaEmpresa_LaEmpresaApareceEnLasLlamadasSiguientes()
        {
            KNmCtcov l_servidor = Conectar("ana", "secreto");
            // Only the first element is kept as the company, so "X" is dropped. Later answers then
            // carry "EMP01" between the user and the values.
            l_servidor.AsignaEmpresa(new object[] { "EMP01", "X" });
            object l_data_out;
            l_servidor.Generic(new object[] { "a", "b" }, out l_data_out);
            Assert.Equal(new object[] { "Generic", "ana", "EMP01", "a", "b" }, (object[])l_data_out);
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMExceptionConSuTexto()
        {
            // With an empty password the session has no user, so the server raises its
            // FaultException. The test expects the client to rethrow it as a COMException that
            // keeps the fault text.
            KNmCtcov l_servidor = Conectar("ana", "");
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => l_servidor.GenerarRMT(new object[] { "a", "b" })).Message);
            l_servidor = Conectar("ana", "secreto");
            // A non-empty program code passes. An empty one triggers the second fault.
            l_servidor.ActualizarSalidas("NM001");
            Assert.Equal("Código de programa vacío", Assert.Throws<COMException>(() => l_servidor.ActualizarSalidas("")).Message);
        }

        [Fact]
        public void IAppServer_LlamadasDeLosProveedores()
        {
            // KNmCtcov is used through the MIDAS interface, where Params and Data are typed
            // object, while the server methods take object[].
            Midas.IAppServer l_servidor = Conectar("ana", "secreto");
            object l_owner = null;
            int l_cuantos;
            Assert.Equal("Empleados,Nomina", l_servidor.AS_GetProviderNames());
            Assert.Equal("Nomina", l_servidor.AS_GetParams("Nomina", ref l_owner));
            object l_params = new object[] { 1, "b" };
            // The server puts the provider and the command text before the parameters and sets
            // RecsOut to the parameter count, 2.
            Assert.Equal(new object[] { "Empleados", "SELECT", 1, "b" }, (object[])l_servidor.AS_GetRecords("Empleados", -1, out l_cuantos, 0, "SELECT", ref l_params, ref l_owner));
            Assert.Equal(2, l_cuantos);
            Assert.Equal(new object[] { "Empleados", "x", "y" }, (object[])l_servidor.AS_DataRequest("Empleados", new object[] { "x", "y" }));
            Assert.Equal(new object[] { "Empleados", "fila", 3 }, (object[])l_servidor.AS_RowRequest("Empleados", "fila", 3, ref l_owner));
            // AS_Execute replaces Params with the provider and the command text.
            l_servidor.AS_Execute("Nomina", "UPDATE", ref l_params, ref l_owner);
            Assert.Equal(new object[] { "Nomina", "UPDATE" }, (object[])l_params);
            // The server returns null and sets OwnerData to the delta. The test expects the client
            // to return DBNull.Value and to pass the delta back.
            Assert.Equal(DBNull.Value, l_servidor.AS_ApplyUpdates("Nomina", "delta", 0, out l_cuantos, ref l_owner));
            Assert.Equal(0, l_cuantos);
            Assert.Equal("delta", l_owner);
        }

        [Fact]
        public void EntradasQueElCodigoArregla()
        {
            KNmCtcov l_servidor = Conectar("ana", "secreto");
            object l_data_out;
            // DBNull given in place of an array is expected to reach the server as the single
            // value "", so the count is 1.
            Assert.Equal(1, l_servidor.Generic(DBNull.Value, out l_data_out));
            Assert.Equal(new object[] { "Generic", "ana", null, "" }, (object[])l_data_out);
            Assert.Equal(new object[] { "Empleados", "" }, (object[])l_servidor.AS_DataRequest("Empleados", DBNull.Value));
            object l_owner = null;
            int l_cuantos;
            object l_params = DBNull.Value;
            // A null command text and DBNull params are both expected to arrive as "". Params is
            // expected to read "" after the call.
            Assert.Equal(new object[] { "Empleados", "", "" }, (object[])l_servidor.AS_GetRecords("Empleados", -1, out l_cuantos, 0, null, ref l_params, ref l_owner));
            Assert.Equal("", l_params);
            l_params = 5;
            // A single non-array value, 5, is expected to travel as a one-element array, which
            // gives RecsOut 1. Params again reads "" afterwards.
            Assert.Equal(new object[] { "Empleados", "", 5 }, (object[])l_servidor.AS_GetRecords("Empleados", -1, out l_cuantos, 0, null, ref l_params, ref l_owner));
            Assert.Equal(1, l_cuantos);
            Assert.Equal("", l_params);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            KNmCtcov l_servidor = Conectar("ana", "secreto");
            l_servidor.Dispose();
            object l_data_out;
            // After Dispose, any call is expected to fail with a COMException.
            Assert.Throws<COMException>(() => l_servidor.Generic(new object[] { "a" }, out l_data_out));
        }

        [Fact]
        public void SesionCaida_LasQueReconectanIngresanOtraVez()
        {
            // Each client logs in before the restart. The test expects these calls to log in again
            // on a new session with the same user and password, which is why "ana" and a null
            // company come back without a new ProgramLogin.
            KNmCtcov l_aplicar = Conectar("ana", "secreto");
            KNmCtcov l_registros = Conectar("ana", "secreto");
            KNmCtcov l_sql = Conectar("ana", "secreto");
            KNmCtcov l_progreso = Conectar("ana", "secreto");
            KNmCtcov l_fallido = Conectar("ana", "");
            CaerSesiones();
            object l_owner = null;
            object l_params = new object[] { 1 };
            object l_data_out;
            string l_error;
            int l_cuantos;
            Assert.Equal(DBNull.Value, l_aplicar.AS_ApplyUpdates("Nomina", "delta", 0, out l_cuantos, ref l_owner));
            Assert.Equal("delta", l_owner);
            Assert.Equal(new object[] { "Empleados", "SELECT", 1 }, (object[])l_registros.AS_GetRecords("Empleados", -1, out l_cuantos, 0, "SELECT", ref l_params, ref l_owner));
            Assert.Equal(1, l_sql.EjecutarSQL(new object[] { "SELECT 1" }, out l_data_out, out l_error));
            Assert.Equal(new object[] { "EjecutarSQL", "ana", null, "SELECT 1" }, (object[])l_data_out);
            Assert.Equal(1, l_progreso.Progreso(new object[] { "NM001" }, out l_data_out, out l_error));
            Assert.Equal(new object[] { "Progreso", "ana", null, "NM001" }, (object[])l_data_out);
            // The client whose first login failed is expected to retry with its empty password and
            // to get the login error as a COMException.
            Assert.Equal("Usuario o clave no válidos", Assert.Throws<COMException>(() => l_fallido.EjecutarSQL(new object[] { "SELECT 1" }, out l_data_out, out l_error)).Message);
        }

        [Fact]
        public void SesionCaida_LasQueNoReconectanAvisan()
        {
            KNmCtcov l_generic = Conectar("ana", "secreto");
            KNmCtcov l_datos = Conectar("ana", "secreto");
            KNmCtcov l_login = Conectar("ana", "secreto");
            KNmCtcov l_procesar = Conectar("ana", "secreto");
            CaerSesiones();
            object l_data_out;
            string l_error;
            // The expected text is the exception type name joined directly to a fixed message,
            // with no separator.
            string l_aviso = "System.TimeoutExceptionEl tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
            Assert.Equal(l_aviso, Assert.Throws<COMException>(() => l_generic.Generic(new object[] { "a" }, out l_data_out)).Message);
            Assert.Equal(l_aviso, Assert.Throws<COMException>(() => l_datos.AS_DataRequest("Empleados", new object[] { "x" })).Message);
            // ProgramLogin and Procesar do not throw here. They report the timeout through their
            // outputs, with data out 0 and the timeout message, but ProgramLogin returns 1 and
            // Procesar returns 0.
            Assert.Equal(1, l_login.ProgramLogin(new object[] { "ana", "secreto" }, out l_data_out, out l_error));
            Assert.Equal(new object[] { 0, "The operation has timed out." }, new object[] { l_data_out, l_error });
            Assert.Equal(0, l_procesar.Procesar(new object[] { "NM001" }, out l_data_out, out l_error));
            Assert.Equal(new object[] { 0, "The operation has timed out." }, new object[] { l_data_out, l_error });
        }
    }
}
