/*
 * Runs each kind of KNmRango call once against the application server named on the command line,
 * and prints every result with arrays shown through Texto.
 */
using System;
using KNmRangoBD;

namespace Ejemplo
{
    /// <summary>
    /// Ejemplo: hace la parte del programa que llama a KNmRango
    /// Uso: dotnet run --project example -- SERVIDOR PUERTO
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            KNmRango rango = new KNmRango();
            // Needs both arguments, server then port; with fewer, indexing args throws before any
            // connection is made.
            rango.Set_Appserver(args[0], args[1]);

            // Login goes first, because the test server faults any other call made without a
            // session.
            int resp = rango.ProgramLogin(new object[] { "usuario", "clave" }, out object data, out string error);
            Console.WriteLine("ProgramLogin: " + resp + " " + Texto(data) + " '" + error + "'");

            Console.WriteLine("BuscarFechaServidor: " + rango.BuscarFechaServidor());

            resp = rango.EjecutarSQL(new object[] { "SELECT * FROM Empleados" }, out data, out error);
            Console.WriteLine("EjecutarSQL: " + resp + " " + Texto(data) + " '" + error + "'");

            object ownerData = null;
            // Held as object because AS_GetRecords takes Params by ref as object; the test server
            // returns the array as the result.
            object param = new object[] { "1", 2 };
            object value = rango.AS_GetRecords("Empleados", -1, out int recsOut, 0, "SELECT * FROM Empleados", ref param, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + Texto(value) + " RecsOut " + recsOut + " OwnerData " + ownerData);

            rango.Dispose();
        }

        static string Texto(object valor)
        {
            // Recursive, so nested arrays print nested: { { "NM001" }, "P" } gives "{{NM001}, P}",
            // and a null element prints as empty text.
            return valor is object[] arreglo ? "{" + string.Join(", ", Array.ConvertAll(arreglo, Texto)) + "}" : Convert.ToString(valor);
        }
    }
}
