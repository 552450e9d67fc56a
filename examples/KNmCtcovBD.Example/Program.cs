/*
 * Console client run with five arguments: base address, service name, user, password and SQL text.
 * It passes the first two to Set_Appserver, logs in, and prints the login result, the server date
 * and the result of running the SQL, then disposes the client. Fewer than five arguments throw
 * IndexOutOfRangeException.
 */
using System;
using KNmCtcovBD;

namespace KNmCtcovBD.Example
{
    // Hace la parte del cliente Delphi: argumentos dirección base, servicio, usuario, clave y texto SQL
    class Program
    {
        static void Main(string[] args)
        {
            KNmCtcov l_servidor = new KNmCtcov();
            l_servidor.Set_Appserver(args[0], args[1]);
            object l_data_out;
            string l_error;
            int l_result = l_servidor.ProgramLogin(new object[] { args[2], args[3] }, out l_data_out, out l_error);
            Console.WriteLine("ProgramLogin: " + l_result + " datos=" + Texto(l_data_out) + " error=" + l_error);
            Console.WriteLine("BuscarFechaServidor: " + l_servidor.BuscarFechaServidor());
            l_result = l_servidor.EjecutarSQL(new object[] { args[4] }, out l_data_out, out l_error);
            Console.WriteLine("EjecutarSQL: " + l_result + " datos=" + Texto(l_data_out) + " error=" + l_error);
            l_servidor.Dispose();
        }

        static string Texto(object pDatos)
        {
            // An array prints as its elements joined by commas, so {"ana", 7} gives "ana,7".
            // Anything else, null included, goes through Convert.ToString, which turns null into
            // "".
            object[] l_datos = pDatos as object[];
            return l_datos == null ? Convert.ToString(pDatos) : string.Join(",", l_datos);
        }
    }
}
