/*
 * Runs one pass of a COM client's calls on KAcRcusa against the application server at HOST and
 * PORT. It connects, logs in as USER, runs an SQL call, fetches records from the provider
 * Clientes, calls Generic and reads the server date. It prints each answer, then disposes the
 * object.
 */
using System;
using KAcRcusaBD;

namespace Client
{
    /// <summary>
    /// Does a COM client's part: dotnet run -- HOST PORT USER
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            var server = new KAcRcusa();
            // Set_Appserver comes before every other call, because the calls below go to the host
            // and port it is given.
            server.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            int result = server.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + result + " " + Show(dataOut) + " " + error);

            result = server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + result + " " + Show(dataOut) + " " + error);

            int recsOut;
            // parameters goes in as DBNull.Value, which is how the tests also pass an empty
            // parameter list.
            object parameters = DBNull.Value, ownerData = null;
            object records = server.AS_GetRecords("Clientes", 10, out recsOut, 0, "SELECT * FROM CLIENTES", ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + Show(records) + " RecsOut " + recsOut + " OwnerData " + ownerData);

            result = server.Generic(new object[] { "Generic", args[2] }, out dataOut);
            Console.WriteLine("Generic: " + result + " " + Show(dataOut));

            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            server.Dispose();
        }

        /// <summary>
        /// An array prints as its elements inside brackets, so the two items "a" and 7 show as "[a,
        /// 7]". Any other value goes through Convert.ToString, which turns null into an empty
        /// string.
        /// </summary>
        static string Show(object value)
        {
            return value is object[] array ? "[" + string.Join(", ", array) + "]" : Convert.ToString(value);
        }
    }
}
