using System;
using System.Runtime.InteropServices;
using KBpCabeoBD;
using KBpCabeoWCF;
using Xunit;

namespace Cabeo_BD.Tests
{
    public class KBpCabeoTests
    {
        /// <summary>
        /// Fails the test unless EjecutarSQL returns 0, then gives the rows, each a string of
        /// fields joined by '|', e.g. "1|uno".
        /// </summary>
        static Object[] Filas(KBpCabeo cabeo, String sql)
        {
            Object datos;
            String error;
            Assert.Equal(0, cabeo.EjecutarSQL(new Object[] { sql }, out datos, out error));
            return (Object[])datos;
        }

        /// <summary>
        /// Calls AS_GetRecords as the host does: Options 0, DBNull parameters and a null owner;
        /// cuantos -1 reads every row.
        /// </summary>
        static Object GetRecords(KBpCabeo cabeo, String proveedor, Int32 cuantos, String comando, out Int32 registros)
        {
            Object parametros = DBNull.Value, owner = null;
            return cabeo.AS_GetRecords(proveedor, cuantos, out registros, 0, comando, ref parametros, ref owner);
        }

        /// <summary>
        /// Replaces the shared host with a new one on the same port; sessions open on the old host
        /// are lost.
        /// </summary>
        static void ReiniciarServidor()
        {
            Servidor.Host.Close();
            Servidor.Host = ServidorCabeo.Iniciar(Int32.Parse(Servidor.Puerto));
        }

        [Fact]
        public void ProgramLogin_devuelve_el_usuario_o_el_error()
        {
            // Built by hand, not through Conectar, so that the login result itself can be checked.
            var cabeo = new KBpCabeo();
            Object datos;
            String error;
            cabeo.Set_Appserver("localhost", Servidor.Puerto);

            Assert.Equal(0, cabeo.ProgramLogin(new Object[] { "ana", "secreta" }, out datos, out error));
            Assert.Equal("ana", ((Object[])datos)[0]);

            Assert.Equal(1, cabeo.ProgramLogin(new Object[] { "ana", "" }, out datos, out error));
            Assert.Equal("Usuario o clave no válidos", error);

            ReiniciarServidor(); // una conexión caída no es un ingreso
            Assert.Equal(1, cabeo.ProgramLogin(new Object[] { "ana", "secreta" }, out datos, out error));
            Assert.NotEqual("", error);
            cabeo.Dispose();
        }

        [Fact]
        public void EjecutarSQL_devuelve_las_filas_o_el_error_de_SQLite()
        {
            var cabeo = Servidor.Conectar();
            Filas(cabeo, "CREATE TABLE T_SQL (CODIGO, NOMBRE)");
            Filas(cabeo, "INSERT INTO T_SQL VALUES (1, 'uno'), (2, 'dos')");
            Assert.Equal(new Object[] { "1|uno", "2|dos" }, Filas(cabeo, "SELECT * FROM T_SQL"));

            Object datos;
            String error;
            // SQLite's failure comes back as return 1 with its message, not as an exception.
            Assert.Equal(1, cabeo.EjecutarSQL(new Object[] { "SELECT * FROM NO_EXISTE" }, out datos, out error));
            Assert.Contains("no such table: NO_EXISTE", error);
        }

        [Fact]
        public void Generic_devuelve_usuario_empresa_y_los_datos()
        {
            var cabeo = Servidor.Conectar();
            Object datos;
            // The company is kept in this session, beside the user "ana" from the login.
            cabeo.AsignaEmpresa(new Object[] { "EMP1" });

            Assert.Equal(2, cabeo.Generic(new Object[] { "x", 7 }, out datos));
            Assert.Equal(new Object[] { "ana", "EMP1", "x", 7 }, (Object[])datos);

            // A DBNull argument is expected to reach the server as one empty string, so the count
            // is 1.
            Assert.Equal(1, cabeo.Generic(DBNull.Value, out datos));
            Assert.Equal(new Object[] { "ana", "EMP1", "" }, (Object[])datos);
        }

        [Fact]
        public void BuscarFechaServidor_devuelve_la_fecha_del_servidor()
        {
            // Client and server share the process clock; one minute each way allows for the time
            // the call takes.
            Assert.InRange(Servidor.Conectar().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_registra_la_salida()
        {
            var cabeo = Servidor.Conectar();
            cabeo.ActualizarSalidas("SAL01");
            // FECHA is left out because it holds the time of the call.
            Assert.Equal(new Object[] { "SAL01|ana" }, Filas(cabeo, "SELECT CODIGO, USUARIO FROM SALIDAS WHERE CODIGO = 'SAL01'"));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_devuelve_el_path_de_cada_programa()
        {
            var cabeo = Servidor.Conectar();
            Object datos;
            Filas(cabeo, "INSERT INTO PROGRAMAS VALUES ('NOM01', '/kactus/nom01.exe')");
            // NOM99 has no row, so its entry is ""; NOM01 gets its path, a space, then the
            // parameters.
            cabeo.BuscarPathProgramaArreglo(new Object[] { "NOM01", "NOM99" }, "-e 1", "A", "ana", out datos);
            Assert.Equal(new Object[] { "/kactus/nom01.exe -e 1", "" }, (Object[])datos);
        }

        [Fact]
        public void GenerarRMT_inserta_las_filas()
        {
            var cabeo = Servidor.Conectar();
            Assert.Equal(2, cabeo.GenerarRMT(new Object[] { "rmt1", "rmt2" }));
            // The LIKE filter skips RMT rows that other tests may leave in the shared database.
            Assert.Equal(new Object[] { "rmt1|ana", "rmt2|ana" }, Filas(cabeo, "SELECT * FROM RMT WHERE DATO LIKE 'rmt%'"));
        }

        [Fact]
        public void AS_ApplyUpdates_AS_Execute_y_AS_GetRecords_escriben_y_leen_el_proveedor()
        {
            var cabeo = Servidor.Conectar();
            Object parametros = DBNull.Value, owner = null; // sin parámetros, como los manda el host
            Int32 errores, registros;
            // The server ignores the provider name here and only runs the command.
            cabeo.AS_Execute("T_AS", "CREATE TABLE T_AS (CODIGO, NOMBRE)", ref parametros, ref owner);

            // Both lines insert, so the server returns null, which the test expects as
            // DBNull.Value; MaxErrors -1 sets no limit.
            Assert.Equal(DBNull.Value, cabeo.AS_ApplyUpdates("T_AS", "1|uno\n2|dos", -1, out errores, ref owner));
            Assert.Equal(0, errores);
            // One field for a two-column table fails in SQLite; the error text names the table.
            Assert.Contains("T_AS", (String)cabeo.AS_ApplyUpdates("T_AS", "3", -1, out errores, ref owner));
            Assert.Equal(1, errores);

            Assert.Equal("1|uno", GetRecords(cabeo, "T_AS", 1, "", out registros));
            Assert.Equal(1, registros);
            // Delta fields are stored as text, hence the quoted '2'.
            Assert.Equal("dos", GetRecords(cabeo, "T_AS", -1, "SELECT NOMBRE FROM T_AS WHERE CODIGO = '2'", out registros));

            cabeo.AS_Execute("T_AS", "UPDATE T_AS SET NOMBRE = 'UNO' WHERE CODIGO = '1'", ref parametros, ref owner);
            // A null command is expected to read the whole table, like an empty one.
            Assert.Equal("1|UNO\n2|dos", GetRecords(cabeo, "T_AS", -1, null, out registros));
            Assert.Equal(2, registros);
        }

        [Fact]
        public void AS_GetProviderNames_AS_GetParams_AS_RowRequest_y_AS_DataRequest_describen_el_proveedor()
        {
            var cabeo = Servidor.Conectar();
            Object owner = null;
            Filas(cabeo, "CREATE TABLE T_PROV (CODIGO, NOMBRE)");
            Filas(cabeo, "INSERT INTO T_PROV VALUES ('1', 'uno'), ('2', 'dos')");

            // Every table, including those made by other tests, is a provider, so only membership
            // is checked.
            Assert.Contains("T_PROV", ((String)cabeo.AS_GetProviderNames()).Split('|'));
            Assert.Equal("CODIGO|NOMBRE", cabeo.AS_GetParams("T_PROV", ref owner));
            // Returns the row whose first column, as text, equals "2".
            Assert.Equal("2|dos", cabeo.AS_RowRequest("T_PROV", "2", 0, ref owner));
            Assert.Equal("a|1", cabeo.AS_DataRequest("T_PROV", new Object[] { "a", 1 }));
            Assert.Equal("", cabeo.AS_DataRequest("T_PROV", DBNull.Value));
        }

        [Fact]
        public void Un_error_del_servidor_llega_como_COMException()
        {
            var cabeo = Servidor.Conectar();
            Object datos;
            String error;
            Int32 registros;
            // Captures SQLite's message for the same SELECT * FROM NO_EXISTE that GetRecords
            // builds from an empty command.
            cabeo.EjecutarSQL(new Object[] { "SELECT * FROM NO_EXISTE" }, out datos, out error);
            var excepcion = Assert.Throws<COMException>(() => GetRecords(cabeo, "NO_EXISTE", -1, "", out registros));
            Assert.Equal(error.Replace("\r\n", "\n"), excepcion.Message); // el texto de una falta llega con \n
        }

        [Fact]
        public void Tras_reiniciar_el_servidor_AS_GetRecords_ingresa_de_nuevo()
        {
            var cabeo = Servidor.Conectar();
            Int32 registros;
            Filas(cabeo, "CREATE TABLE T_REINICIO (CODIGO)");
            Filas(cabeo, "INSERT INTO T_REINICIO VALUES ('1')");
            // The session is lost, but the row lives on in the static in-memory database.
            ReiniciarServidor();

            Assert.Equal("1", GetRecords(cabeo, "T_REINICIO", -1, "", out registros));
        }

        [Fact]
        public void Tras_reiniciar_el_servidor_un_ingreso_rechazado_llega_como_COMException()
        {
            // The empty password makes this login fail; Conectar ignores the result.
            var cabeo = Servidor.Conectar("ana", "");
            Int32 registros;
            ReiniciarServidor();

            var excepcion = Assert.Throws<COMException>(() => GetRecords(cabeo, "RMT", -1, "", out registros));
            Assert.Equal("Usuario o clave no válidos", excepcion.Message);
        }

        [Fact]
        public void Tras_Dispose_una_llamada_lanza_COMException()
        {
            var cabeo = Servidor.Conectar();
            cabeo.Dispose();
            Assert.Throws<COMException>(() => cabeo.BuscarFechaServidor());
        }
    }
}
