/*
 * Runs one client session against the server named by the first two arguments. It points a
 * KNmDcado at that host and port, then logs in with the next two arguments. It then prints the
 * server date, one AS_GetRecords read and one EjecutarSQL result. The same object serves as both
 * IDataBridge and Midas.IAppServer, and the using block disposes it at the end.
 */
using System;
using KNmDcadoBD;
namespace Example
{
    /// <summary>
    /// Plays the COM client: Example.exe host port user password.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (KNmDcado lDcado = new KNmDcado())
            {
                IDataBridge lPuente = lDcado;
                Midas.IAppServer lServidor = lDcado;
                lPuente.Set_Appserver(args[0], args[1]);
                object lDatos;
                string lError;
                Console.WriteLine("ProgramLogin: " + lPuente.ProgramLogin(new object[] { args[2], args[3] }, out lDatos, out lError) + " " + lError);
                Console.WriteLine("BuscarFechaServidor: " + lPuente.BuscarFechaServidor());
                int lRegistros;
                object lParams = DBNull.Value;
                object lDueno = null;
                // Params and OwnerData go by ref, so the call may replace them. A result that is
                // not an object[] makes this cast throw InvalidCastException.
                object[] lFilas = (object[])lServidor.AS_GetRecords("dspEmpleados", -1, out lRegistros, 0, "select * from empleados", ref lParams, ref lDueno);
                Console.WriteLine("AS_GetRecords: " + string.Join(", ", lFilas) + " (" + lRegistros + ")");
                int r = lPuente.EjecutarSQL(new object[] { "update empleados set activo = 1" }, out lDatos, out lError);
                Console.WriteLine("EjecutarSQL: " + r + " " + ((object[])lDatos)[0]);
            }
        }
    }
}
