// The desktop client's part: creates KNmSenre as COM would, logs in and asks the server's date.
// Arguments: host port user password.
using System;
using KNmSenreBD;
namespace Ejemplo
{
    class Ejemplo
    {
        static void Main(string[] args)
        {
            using (var senre = new KNmSenre())
            {
                senre.Set_Appserver(args[0], args[1]);
                object datosSalida;
                string error;
                int resultado = senre.ProgramLogin(new object[] { args[2], args[3] }, out datosSalida, out error);
                Console.WriteLine("ProgramLogin: " + resultado + " " + error);
                Console.WriteLine("BuscarFechaServidor: " + senre.BuscarFechaServidor());
            }
        }
    }
}
