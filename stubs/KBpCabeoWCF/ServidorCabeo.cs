// Stand-in: the Kactus application server behind IKBpCabeoWCF, which can't be had here.
// A plain net.tcp ServiceHost that computes each answer from its input over one in-memory SQLite
// database for the process: each table is a MIDAS provider, and a data packet is a string of one
// line a row, its fields joined by '|'.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Mono.Data.Sqlite;
using KBpCabeoBD.ServiceReference;

namespace KBpCabeoWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorCabeo : IKBpCabeoWCF
    {
        static readonly SqliteConnection conexion = CrearBaseDatos();
        String usuario = "",
            empresa = "";

        public static void Main(String[] args)
        {
            Int32 puerto = args.Length > 0 ? Int32.Parse(args[0]) : 8090;
            Iniciar(puerto);
            Console.WriteLine("KBpCabeoWCF escuchando en net.tcp://localhost:" + puerto + "/IKBpCabeoWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Iniciar(Int32 puerto)
        {
            var host = new ServiceHost(typeof(ServidorCabeo));
            host.AddServiceEndpoint(typeof(IKBpCabeoWCF), new NetTcpBinding(SecurityMode.None),
                                    "net.tcp://localhost:" + puerto + "/IKBpCabeoWCF");
            host.Open();
            return host;
        }

        static SqliteConnection CrearBaseDatos()
        {
            var cn = new SqliteConnection("Data Source=:memory:");
            cn.Open();
            foreach (String sql in new[] { "CREATE TABLE SALIDAS (CODIGO, USUARIO, FECHA)",
                                           "CREATE TABLE PROGRAMAS (CODIGO, PATH)",
                                           "CREATE TABLE RMT (DATO, USUARIO)" })
                new SqliteCommand(sql, cn).ExecuteNonQuery();
            return cn;
        }

        //Ejecuta sql con los parametros @p0, @p1...; un error de SQLite sale como FaultException
        static List<Object[]> Consultar(String sql, params Object[] valores)
        {
            lock (conexion)
            {
                try
                {
                    using (var cmd = new SqliteCommand(sql, conexion))
                    {
                        for (int i = 0; i < valores.Length; i++)
                            cmd.Parameters.AddWithValue("@p" + i, valores[i]);
                        var filas = new List<Object[]>();
                        using (var lector = cmd.ExecuteReader())
                            while (lector.Read())
                            {
                                var fila = new Object[lector.FieldCount];
                                lector.GetValues(fila);
                                filas.Add(fila);
                            }
                        return filas;
                    }
                }
                catch (SqliteException excepcion)
                {
                    throw new FaultException(excepcion.Message);
                }
            }
        }

        static String Linea(Object[] fila)
        {
            return String.Join("|", fila);
        }

        static String Paquete(IEnumerable<Object[]> filas)
        {
            return String.Join("\n", filas.Select(Linea));
        }

        //---------------------------------------------------------
        //Funciones del IAppServer: cada tabla es un proveedor
        //---------------------------------------------------------

        public Object AS_ApplyUpdates(String ProviderName, Object Delta, Int32 MaxErrors, out Int32 ErrorCount, ref Object OwnerData)
        {
            var errores = new List<String>();
            foreach (String linea in Convert.ToString(Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                String[] campos = linea.Split('|');
                try
                {
                    Consultar("INSERT INTO " + ProviderName + " VALUES (" +
                              String.Join(", ", campos.Select((campo, i) => "@p" + i)) + ")", campos);
                }
                catch (FaultException excepcion)
                {
                    errores.Add(excepcion.Message);
                    if (MaxErrors >= 0 && errores.Count > MaxErrors)
                        break;
                }
            }
            ErrorCount = errores.Count;
            return errores.Count == 0 ? null : String.Join("\n", errores);
        }

        public Object AS_GetRecords(String ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options, String CommandText, ref Object[] Params, ref Object OwnerData)
        {
            IEnumerable<Object[]> filas = Consultar(CommandText == "" ? "SELECT * FROM " + ProviderName : CommandText);
            if (Count >= 0)
                filas = filas.Take(Count);
            RecsOut = filas.Count();
            return Paquete(filas);
        }

        public Object AS_DataRequest(String ProviderName, Object[] Data)
        {
            return String.Join("|", Data);
        }

        public Object AS_GetProviderNames()
        {
            return String.Join("|", Consultar("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name").Select(fila => fila[0]));
        }

        public Object AS_GetParams(String ProviderName, ref Object OwnerData)
        {
            return String.Join("|", Consultar("PRAGMA table_info(" + ProviderName + ")").Select(fila => fila[1]));
        }

        public Object AS_RowRequest(String ProviderName, Object Row, Int32 RequestType, ref Object OwnerData)
        {
            return Paquete(Consultar("SELECT * FROM " + ProviderName)
                           .Where(fila => Convert.ToString(fila[0]) == Convert.ToString(Row)));
        }

        public void AS_Execute(String ProviderName, String CommandText, ref Object Params, ref Object OwnerData)
        {
            Consultar(CommandText);
        }

        //---------------------------Funciones de Negocio-------

        public Int32 ProgramLogin(Object[] pDataIN, out Object[] pDataOUT, out String pStError)
        {
            String usu = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "",
                clave = pDataIN.Length > 1 ? Convert.ToString(pDataIN[1]) : "";
            if (usu == "" || clave == "")
            {
                pDataOUT = new Object[0];
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            usuario = usu;
            pDataOUT = new Object[] { usuario, DateTime.Now };
            pStError = "";
            return 0;
        }

        public Int32 Generic(Object[] pDataIN, out Object[] pDataOUT)
        {
            pDataOUT = new Object[] { usuario, empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(String pStCodProg)
        {
            Consultar("INSERT INTO SALIDAS VALUES (@p0, @p1, @p2)", pStCodProg, usuario, DateTime.Now);
        }

        public void BuscarPathProgramaArreglo(Object[] pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(codigo => Consultar("SELECT PATH FROM PROGRAMAS WHERE CODIGO = @p0", codigo)
                                                     .Select(fila => (Object)(fila[0] + " " + pStParams))
                                                     .DefaultIfEmpty("").First())
                                   .ToArray();
        }

        public Int32 GenerarRMT(Object[] pDataIN)
        {
            foreach (Object dato in pDataIN)
                Consultar("INSERT INTO RMT VALUES (@p0, @p1)", dato, usuario);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(Object[] pDataIN)
        {
            empresa = Convert.ToString(pDataIN[0]);
        }

        public Int32 EjecutarSQL(Object[] pDataIN, out Object[] pDataOUT, out String pStError)
        {
            try
            {
                pDataOUT = Consultar(Convert.ToString(pDataIN[0])).Select(Linea).ToArray<Object>();
                pStError = "";
                return 0;
            }
            catch (FaultException excepcion)
            {
                pDataOUT = new Object[0];
                pStError = excepcion.Message;
                return 1;
            }
        }
    }
}
