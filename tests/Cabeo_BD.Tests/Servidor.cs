using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KBpCabeoBD;
using KBpCabeoWCF;
using Xunit;

// Las pruebas que cierran el servidor no lo comparten con otras al mismo tiempo
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cabeo_BD.Tests
{
    //El servidor de pruebas (el stand-in) en un puerto libre de localhost, como lo alcanza el host
    static class Servidor
    {
        /// <summary>
        /// This must be declared before Host, whose initializer reads it; static initializers run
        /// in text order.
        /// </summary>
        public static readonly String Puerto = PuertoLibre().ToString();
        public static ServiceHost Host = ServidorCabeo.Iniciar(Int32.Parse(Puerto));

        static Int32 PuertoLibre()
        {
            // Port 0 makes the system pick a free port, which is released at once so the host can
            // bind it.
            var escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            Int32 puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
            escucha.Stop();
            return puerto;
        }

        /// <summary>
        /// The login result is ignored, so a rejected user still gets the object back.
        /// </summary>
        public static KBpCabeo Conectar(String usuario = "ana", String clave = "secreta")
        {
            var cabeo = new KBpCabeo();
            Object datos;
            String error;
            cabeo.Set_Appserver("localhost", Puerto);
            cabeo.ProgramLogin(new Object[] { usuario, clave }, out datos, out error);
            return cabeo;
        }
    }
}
