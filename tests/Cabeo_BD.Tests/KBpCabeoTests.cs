using System;
using KBpCabeoBD;
using Xunit;

namespace Cabeo_BD.Tests
{
    public class KBpCabeoTests
    {
        [Fact]
        public void ProgramLogin_devuelve_el_usuario_o_el_error()
        {
            var cabeo = new KBpCabeo();
            Object datos;
            String error;
            cabeo.Set_Appserver("localhost", Servidor.Puerto);

            Assert.Equal(0, cabeo.ProgramLogin(new Object[] { "ana", "secreta" }, out datos, out error));
            Assert.Equal("ana", ((Object[])datos)[0]);

            Assert.Equal(1, cabeo.ProgramLogin(new Object[] { "ana", "" }, out datos, out error));
            Assert.Equal("Usuario o clave no válidos", error);
            cabeo.Dispose();
        }
    }
}
