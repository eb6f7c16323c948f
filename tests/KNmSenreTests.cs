using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace KNmSenreBD.Tests
{
    /// <summary>
    /// Each test talks through KNmSenre, as the desktop client does, to the stand-in application
    /// server opened in this process on a free loopback port.
    /// </summary>
    public class KNmSenreTests : IDisposable
    {
        /// <summary>
        /// The port is chosen before the constructor body runs, so the host and the client both use
        /// it.
        /// </summary>
        readonly int puerto = PuertoLibre();
        readonly ServiceHost host;
        readonly KNmSenre senre;

        public KNmSenreTests()
        {
            host = ServidorAplicacion.Abrir(puerto);
            senre = Conectar(puerto);
        }

        public void Dispose()
        {
            // Abort tears the host down at once, without waiting for open sessions to close.
            host.Abort();
        }

        static int PuertoLibre()
        {
            // Port 0 makes the OS assign a free port. The listener is stopped straight away, so
            // nothing listens on the returned port until a host opens it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int puerto = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return puerto;
        }

        static KNmSenre Conectar(int puerto)
        {
            var senre = new KNmSenre();
            // Set_Appserver takes the port as a string, like the desktop client's host and port
            // arguments.
            senre.Set_Appserver("localhost", puerto.ToString());
            return senre;
        }

        static int Login(KNmSenre senre, string usuario, string clave, out object datosSalida, out string error)
        {
            return senre.ProgramLogin(new object[] { usuario, clave }, out datosSalida, out error);
        }

        [Fact]
        public void UnaLlamadaAntesDeSetAppserverLlegaComoCOMException()
        {
            // No Set_Appserver call comes before this one, and the test expects the failure as a
            // COMException rather than a .NET exception.
            Assert.Throws<COMException>(() => new KNmSenre().BuscarFechaServidor());
        }

        [Fact]
        public void LoginAceptadoYRechazado()
        {
            object datosSalida;
            string error;
            Assert.Equal(0, Login(senre, "ana", "secreto", out datosSalida, out error));
            // The server answers an accepted login with a one-element array holding the user name.
            Assert.Equal(new object[] { "ana" }, (object[])datosSalida);

            // An empty password makes the server return 1 with "Usuario o contraseña vacíos", and
            // KNmSenre passes both through unchanged.
            Assert.Equal(1, Login(senre, "ana", "", out datosSalida, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void LoginSinServidorDevuelveUnoConElError()
        {
            object datosSalida;
            string error;
            // A second free port has no listener, so the connection is refused. The test expects
            // ProgramLogin to report this as 1 with a message rather than throw.
            Assert.Equal(1, Login(Conectar(PuertoLibre()), "ana", "secreto", out datosSalida, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void PaqueteIdaYVuelta()
        {
            var paquete = new byte[] { 1, 2, 3 };
            int errores, registros;
            object ownerData = "", parametros = DBNull.Value;
            // The server's AS_ApplyUpdates returns null, and KNmSenre hands that back as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, senre.AS_ApplyUpdates("Empleados", paquete, 0, out errores, ref ownerData));

            var leido = senre.AS_GetRecords("Empleados", -1, out registros, 0, null, ref parametros, ref ownerData);
            // The server keeps packets in a static dictionary keyed by provider name, so the bytes
            // stored under "Empleados" come back unchanged, with RecsOut fixed at 1.
            Assert.Equal(paquete, (byte[])leido);
            Assert.Equal(1, registros);
            Assert.Equal("", parametros);

            parametros = new object[] { "p" };
            senre.AS_GetRecords("Empleados", -1, out registros, 0, "", ref parametros, ref ownerData);
            // Whether Params goes in as DBNull.Value or as an array, the test expects it to come
            // back as "".
            Assert.Equal("", parametros);
        }

        [Fact]
        public void GetRecordsDeUnProveedorSinDatosLlegaComoCOMException()
        {
            int registros;
            object ownerData = "", parametros = DBNull.Value;
            // "SinDatos" has never been written, so the server throws a FaultException, which must
            // reach the caller as a COMException.
            Assert.Throws<COMException>(() => senre.AS_GetRecords("SinDatos", -1, out registros, 0, "", ref parametros, ref ownerData));
        }

        [Fact]
        public void OtrasLlamadasDelProveedor()
        {
            int errores;
            object ownerData = "dueño", parametros = "";
            senre.AS_ApplyUpdates("Cargos", new byte[] { 7 }, 0, out errores, ref ownerData);
            // Contains rather than Equal, because the static packet store also holds providers
            // that other tests wrote.
            Assert.Contains("Cargos", ((string)senre.AS_GetProviderNames()).Split(','));

            // DBNull.Value becomes an array whose elements the server joins with "|", and the
            // result is "".
            Assert.Equal("", senre.AS_DataRequest("Cargos", DBNull.Value));
            Assert.Equal("a|b", senre.AS_DataRequest("Cargos", new object[] { "a", "b" }));
            Assert.Equal("dueño", senre.AS_GetParams("Cargos", ref ownerData));
            Assert.Equal("fila", senre.AS_RowRequest("Cargos", "fila", 0, ref ownerData));
            senre.AS_Execute("Cargos", "update cargos", ref parametros, ref ownerData);
        }

        [Fact]
        public void LlamadasDeUtilidad()
        {
            object salida;
            string error;
            Assert.Equal(2, senre.Generic(new object[] { "a", "b" }, out salida));
            Assert.Equal(new object[] { "a", "b" }, (object[])salida);
            // Worked case: DBNull.Value reaches the server as {""}, so Generic echoes {""} back
            // and returns its length, 1.
            Assert.Equal(1, senre.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, (object[])salida);

            Assert.Equal(1, senre.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            Assert.Equal(new object[] { "select 1" }, (object[])salida);
            Assert.Equal("", error);

            Assert.Equal(3, senre.GenerarRMT(new object[] { "x", "y", "z" }));
            senre.BuscarPathProgramaArreglo(new object[] { "NmLiquida" }, "", "A", "ana", out salida);
            Assert.Equal(new object[] { "NmLiquida" }, (object[])salida);
            // The server runs in the same process, so its clock matches the local clock; the
            // one-minute window allows for call time.
            Assert.InRange(senre.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            senre.AsignaEmpresa(new object[] { "1" });
            senre.ActualizarSalidas("NmLiquida");
        }

        [Fact]
        public void ReconexionTrasPerderElServidor()
        {
            object datosSalida, ownerData = "", parametros = DBNull.Value;
            string error;
            int errores, registros;
            var otro = Conectar(puerto);
            Login(senre, "ana", "secreto", out datosSalida, out error);
            Login(otro, "luis", "clave", out datosSalida, out error);
            senre.AS_ApplyUpdates("Nomina", new byte[] { 9 }, 0, out errores, ref ownerData);

            // Closing the host drops both clients' sessions. The packet store survives because it
            // is static.
            host.Close();
            var consola = Console.Out;
            var salida = new StringWriter();
            // Output is captured only after the close, so it holds only what the new host prints.
            Console.SetOut(salida);
            try
            {
                using (var nuevo = ServidorAplicacion.Abrir(puerto))
                {
                    // senre's first call after the restart must still succeed, and its stored
                    // packet "Nomina" is still there.
                    Assert.Equal(new byte[] { 9 }, senre.AS_GetRecords("Nomina", -1, out registros, 0, null, ref parametros, ref ownerData));
                    // The new host printing ana's login shows that KNmSenre logged in again on the
                    // new session with the credentials it kept.
                    Assert.Contains("ProgramLogin(ana, secreto)", salida.ToString());

                    // For the second client the test expects a COMException carrying this
                    // inactivity message rather than a transparent reconnection.
                    var excepcion = Assert.Throws<COMException>(() => otro.Generic(new object[] { "a" }, out datosSalida));
                    Assert.Contains("El tiempo de inactividad ha sido superado", excepcion.Message);
                }
            }
            finally
            {
                Console.SetOut(consola);
            }
        }

        [Fact]
        public void UnaActualizacionQueVenceNoSeEnviaDeNuevo()
        {
            object datosSalida, ownerData = "";
            string error;
            int errores;
            var otro = Conectar(puerto);
            Login(senre, "ana", "secreto", out datosSalida, out error);
            Login(otro, "luis", "clave", out datosSalida, out error);
            foreach (var conexion in new[] { senre, otro })
            {
                // Reads KNmSenre's private field "com" as an IContextChannel to shorten its call
                // timeout to one second.
                var canal = (IContextChannel)typeof(KNmSenre).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(conexion);
                canal.OperationTimeout = TimeSpan.FromSeconds(1);
            }
            var consola = Console.Out;
            var salida = new StringWriter();
            Console.SetOut(salida);
            // Demora is static, so every session sleeps 2 s after its work. That is longer than
            // the 1 s timeout, so both calls below time out.
            ServidorAplicacion.Demora = TimeSpan.FromSeconds(2);
            try
            {
                var excepcion = Assert.Throws<COMException>(() => senre.AS_ApplyUpdates("Vence", new byte[] { 5 }, 0, out errores, ref ownerData));
                Assert.Contains("El tiempo de inactividad ha sido superado", excepcion.Message);
                excepcion = Assert.Throws<COMException>(() => otro.EjecutarSQL(new object[] { "insert" }, out datosSalida, out error));
                Assert.Contains("El tiempo de inactividad ha sido superado", excepcion.Message);
                // The server prints each call before it sleeps, so exactly one line per operation
                // shows the timed-out update was not sent a second time.
                Assert.Single(salida.ToString().Split('\n'), linea => linea.StartsWith("AS_ApplyUpdates("));
                Assert.Single(salida.ToString().Split('\n'), linea => linea.StartsWith("EjecutarSQL("));
            }
            finally
            {
                // Reset so that later tests, which share the static value, are not delayed.
                ServidorAplicacion.Demora = TimeSpan.Zero;
                Console.SetOut(consola);
            }
        }

        [Fact]
        public void ValorQueNoEsArregloYLlamadaTrasDispose()
        {
            var excepcion = Assert.Throws<COMException>(() => senre.GenerarRMT("texto"));
            // GenerarRMT needs an array, and the cast failure's type name is carried in the
            // COMException message.
            Assert.Contains("InvalidCastException", excepcion.Message);

            senre.Dispose();
            // After Dispose, a call on the same instance is expected to fail as a COMException.
            Assert.Throws<COMException>(() => senre.BuscarFechaServidor());
        }
    }
}
