/*
 * Checks each KNmRango operation against the server process that ServidorPrueba starts, asserting
 * return values, out and ref arguments, and faults. xUnit shares one ServidorPrueba across this
 * class but builds a new test instance, and so a new KNmRango, for each test, so no session
 * carries over between tests. Most tests log in first. RecuperacionTests runs its own server
 * because it kills and restarts it.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmRangoBD.Tests
{
    /// <summary>
    /// Cada trabajo de KNmRango contra el stand-in del Servidor de Aplicaciones
    /// </summary>
    public class KNmRangoTests : IClassFixture<ServidorPrueba>, IDisposable
    {
        private readonly ServidorPrueba servidor;
        private readonly KNmRango rango = new KNmRango();

        public KNmRangoTests(ServidorPrueba servidor)
        {
            this.servidor = servidor;
            // The server listens on the port ServidorPrueba picked and knows only the providers
            // Empleados and Cargos, which the provider tests rely on.
            rango.Set_Appserver("localhost", servidor.Puerto);
        }

        public void Dispose()
        {
            rango.Dispose();
        }

        private void Login()
        {
            // The out values are discarded; a 0 result is all that tests needing a session check.
            Assert.Equal(0, rango.ProgramLogin(new object[] { "usuario", "clave" }, out _, out _));
        }

        [Fact]
        public void ProgramLogin_AceptaUsuarioYRechazaVacio()
        {
            Assert.Equal(0, rango.ProgramLogin(new object[] { "usuario", "clave" }, out object data, out string error));
            Assert.Equal(new object[] { "usuario", "clave" }, (object[])data);
            Assert.Equal("", error);

            // An empty user name gives 1 and the error text, and no session.
            Assert.Equal(1, rango.ProgramLogin(new object[] { "" }, out data, out error));
            Assert.Equal("Usuario no válido", error);
        }

        [Fact]
        public void Generic_EnviaArregloYDBNullComoVacio()
        {
            Login();
            Assert.Equal(0, rango.Generic(new object[] { "A", 1 }, out object data));
            Assert.Equal(new object[] { "A", 1 }, (object[])data);

            // DBNull reaches the echoing server as { "" }, so that array comes back.
            rango.Generic(DBNull.Value, out data);
            Assert.Equal(new object[] { "" }, (object[])data);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveFechaDelServidor()
        {
            Login();
            Assert.InRange(rango.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasYAsignaEmpresa_LleganAlServidor()
        {
            Login();
            rango.ActualizarSalidas("NM001");
            // These calls return nothing, so the test waits for the server's printed call line; an
            // array argument prints in braces.
            servidor.Esperar("ActualizarSalidas(NM001)");

            rango.AsignaEmpresa(new object[] { "EMP01" });
            servidor.Esperar("AsignaEmpresa({EMP01})");
        }

        [Fact]
        public void BuscarPathGenerarRMTEjecutarSQL_DevuelvenResultado()
        {
            Login();
            rango.BuscarPathProgramaArreglo(new object[] { "NM001" }, "P", "T", "U", out object data);
            Assert.Equal(new object[] { new object[] { "NM001" }, "P", "T", "U" }, (object[])data);

            // The test server returns the array's length, so three items give 3.
            Assert.Equal(3, rango.GenerarRMT(new object[] { "a", "b", "c" }));

            Assert.Equal(0, rango.EjecutarSQL(new object[] { "SELECT 1" }, out data, out string error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])data);
            Assert.Equal("", error);
        }

        [Fact]
        public void AS_GetRecords_EnviaParamsComoArreglo()
        {
            Login();
            object owner = null;
            object param = DBNull.Value;
            // DBNull params come back as { "" } with RecsOut 1. The server copies the null
            // CommandText into OwnerData, and it returns as "".
            object value = rango.AS_GetRecords("Empleados", -1, out int recs, 0, null, ref param, ref owner);
            Assert.Equal(new object[] { "" }, (object[])value);
            Assert.Equal(1, recs);
            Assert.Equal("", owner);

            param = 7;
            // A scalar 7 is wrapped into { 7 }, and OwnerData takes the command text.
            value = rango.AS_GetRecords("Empleados", -1, out recs, 0, "SELECT", ref param, ref owner);
            Assert.Equal(new object[] { 7 }, (object[])value);
            Assert.Equal("SELECT", owner);

            param = new object[] { "a", 2 };
            value = rango.AS_GetRecords("Empleados", -1, out recs, 0, "SELECT", ref param, ref owner);
            Assert.Equal(new object[] { "a", 2 }, (object[])value);
            Assert.Equal(2, recs);
            // An array is sent as it is, RecsOut is its length 2, and the ref param itself is
            // expected back as "".
            Assert.Equal("", param);
        }

        [Fact]
        public void AS_ApplyUpdates_ResultadoNuloEsDBNull()
        {
            Login();
            object owner = null;
            object value = rango.AS_ApplyUpdates("Empleados", new object[] { "delta" }, 0, out int errores, ref owner);
            // The server returns null here, and the client must hand it back as DBNull.Value.
            Assert.Equal(DBNull.Value, value);
            Assert.Equal(0, errores);
            Assert.Equal(new object[] { "delta" }, (object[])owner);
        }

        [Fact]
        public void AS_Proveedor_DevuelveResultadosYOwnerData()
        {
            Login();
            Assert.Equal(new object[] { "" }, (object[])rango.AS_DataRequest("Cargos", DBNull.Value));
            Assert.Equal(new object[] { "Empleados", "Cargos" }, (object[])rango.AS_GetProviderNames());

            object owner = "dueño";
            // AS_GetParams returns OwnerData unchanged. AS_RowRequest below sets it to the request
            // type 4, and AS_Execute sets it to the command text.
            Assert.Equal("dueño", rango.AS_GetParams("Cargos", ref owner));

            Assert.Equal("fila", rango.AS_RowRequest("Cargos", "fila", 4, ref owner));
            Assert.Equal(4, owner);

            object param = null;
            rango.AS_Execute("Cargos", "EXEC sp", ref param, ref owner);
            Assert.Equal("EXEC sp", owner);
        }

        [Fact]
        public void FallasDelServidor_SonCOMException()
        {
            // Runs before Login on this test's fresh client, so the server's session fault must
            // surface as a COMException carrying the fault text.
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => rango.BuscarFechaServidor()).Message);

            Login();
            object owner = null;
            // Nominas is not among the providers passed to the server.
            Assert.Equal("Proveedor no encontrado: Nominas", Assert.Throws<COMException>(() => rango.AS_GetParams("Nominas", ref owner)).Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Login();
            rango.Dispose();
            // The class's Dispose runs again after this test, so a second Dispose must not throw.
            Assert.Throws<COMException>(() => rango.BuscarFechaServidor());
        }
    }

    /// <summary>
    /// Recuperación de la sesión cuando el servidor se reinicia
    /// </summary>
    public class RecuperacionTests
    {
        [Fact]
        public void Reinicio_ReconectaEjecutarSQLYAS_GetRecords()
        {
            using ServidorPrueba servidor = new ServidorPrueba();
            using KNmRango rango = new KNmRango();
            rango.Set_Appserver("localhost", servidor.Puerto);
            rango.ProgramLogin(new object[] { "usuario", "clave" }, out _, out _);

            // After a restart the first call fails with COMException. The next call must
            // reconnect, log in again and succeed.
            servidor.Detener();
            servidor.Iniciar();
            Assert.Throws<COMException>(() => rango.Generic(new object[] { "A" }, out _));
            Assert.Equal(0, rango.EjecutarSQL(new object[] { "SELECT 1" }, out object data, out _));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])data);
            // Detener cleared the log, so this line can only come from the new process, which
            // shows the client repeated the login.
            servidor.Esperar("ProgramLogin({usuario, clave})");

            servidor.Detener();
            servidor.Iniciar();
            object param = "x", owner = null;
            // Here the reconnect happens straight on AS_GetRecords, with no failed call before it.
            Assert.Equal(new object[] { "x" }, (object[])rango.AS_GetRecords("Empleados", -1, out _, 0, "SELECT", ref param, ref owner));
            servidor.Esperar("ProgramLogin({usuario, clave})");

            servidor.Detener();
            // With no server running, EjecutarSQL ends in COMException.
            Assert.Throws<COMException>(() => rango.EjecutarSQL(new object[] { "SELECT 1" }, out _, out _));
        }
    }
}
