// Hace la parte del cliente Delphi: ClienteKNmCudis.exe <host:puerto> <servicio> <usuario> <clave> <empresa> <sentencia>
using System;
using KNmCudisBD;

namespace ClienteKNmCudis
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            KNmCudis cudis = new KNmCudis();
            // Set_Appserver takes the server as host:port and the service name as separate
            // arguments, as the test fixture does with localhost:<port> and KNmCudisWCF.
            cudis.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            // Login has to come first: the stub server rejects every other call with a fault until
            // ProgramLogin has named a user for the session.
            int resultado = cudis.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + resultado + " " + (resultado == 0 ? string.Join(", ", (object[])datos) : error));
            if (resultado == 0)
            {
                cudis.AsignaEmpresa(new object[] { args[4] });
                Console.WriteLine("AsignaEmpresa: " + args[4]);
                Console.WriteLine("BuscarFechaServidor: " + cudis.BuscarFechaServidor());
                // The same statement goes to Generic and EjecutarSQL; against the stub, both reply
                // with the user, the company and then the statement, e.g. ana, EMP01, select 1.
                resultado = cudis.Generic(new object[] { args[5] }, out datos);
                Console.WriteLine("Generic: " + resultado + " " + string.Join(", ", (object[])datos));
                resultado = cudis.EjecutarSQL(new object[] { args[5] }, out datos, out error);
                Console.WriteLine("EjecutarSQL: " + resultado + " " + (resultado == 0 ? string.Join(", ", (object[])datos) : error));
            }
            cudis.Dispose();
        }
    }
}
