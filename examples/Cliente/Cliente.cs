// La parte del host (el cliente Delphi MIDAS que crea el objeto COM):
// mono Cliente.exe servidor puerto usuario clave [sql ...]
using System;
using KBpCabeoBD;

namespace Cliente
{
    class Cliente
    {
        static Int32 Main(String[] args)
        {
            // The using block disposes the client when the program ends, including the early
            // return after a failed login.
            using (var cabeo = new KBpCabeo())
            {
                Object datos;
                String error;
                // The server address must be set before the login; args[0] is the server and
                // args[1] the port.
                cabeo.Set_Appserver(args[0], args[1]);
                // A result of 1 means the login failed; the error text is printed and the exit
                // code is 1.
                if (cabeo.ProgramLogin(new Object[] { args[2], args[3] }, out datos, out error) == 1)
                {
                    Console.WriteLine(error);
                    return 1;
                }
                Console.WriteLine("Fecha del servidor: " + cabeo.BuscarFechaServidor());
                // Every argument from the fifth on runs as one SQL statement; a failing one is
                // printed with its error and the loop moves on.
                for (int i = 4; i < args.Length; i++)
                {
                    if (cabeo.EjecutarSQL(new Object[] { args[i] }, out datos, out error) == 1)
                        Console.WriteLine(args[i] + ": " + error);
                    else
                        foreach (Object fila in (Object[])datos)
                            Console.WriteLine(fila);
                }
                Object proveedores = cabeo.AS_GetProviderNames();
                Console.WriteLine("Proveedores: " + proveedores);
                foreach (String proveedor in proveedores.ToString().Split('|'))
                {
                    Int32 registros;
                    Object parametros = DBNull.Value, owner = null;
                    // Count -1 asks for every record; parameters go as DBNull and the owner as
                    // null.
                    Object paquete = cabeo.AS_GetRecords(proveedor, -1, out registros, 0, "", ref parametros, ref owner);
                    Console.WriteLine(proveedor + " (" + registros + "):");
                    Console.WriteLine(paquete);
                }
            }
            return 0;
        }
    }
}
