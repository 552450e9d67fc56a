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
        private static readonly string[] g_proveedores = { "Empleados", "Nomina" };
        private int g_puerto;
        private ServiceHost g_host;

        public KNmCtcovTests()
        {
            TcpListener l_libre = new TcpListener(IPAddress.Loopback, 0);
            l_libre.Start();
            g_puerto = ((IPEndPoint)l_libre.LocalEndpoint).Port;
            l_libre.Stop();
            g_host = KNmCtcovServicio.Abrir(g_puerto, g_proveedores);
        }

        public void Dispose()
        {
            g_host.Abort();
        }

        private KNmCtcov Conectar(string pUsuario, string pClave)
        {
            KNmCtcov l_servidor = new KNmCtcov();
            l_servidor.Set_Appserver("net.tcp://localhost:" + g_puerto, "KNmCtcovWCF");
            object l_data_out;
            string l_error;
            l_servidor.ProgramLogin(new object[] { pUsuario, pClave }, out l_data_out, out l_error);
            return l_servidor;
        }

        [Fact]
        public void EjecutarSQL_DevuelveElTextoYElUsuario()
        {
            KNmCtcov l_servidor = Conectar("ana", "secreto");
            object l_data_out;
            string l_error;
            Assert.Equal(1, l_servidor.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS" }, out l_data_out, out l_error));
            Assert.Equal(new object[] { "EjecutarSQL", "ana", null, "SELECT * FROM EMPLEADOS" }, (object[])l_data_out);
            l_servidor.Dispose();
        }
    }
}
