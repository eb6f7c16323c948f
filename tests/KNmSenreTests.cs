using System.Runtime.InteropServices;
using Xunit;

namespace KNmSenreBD.Tests
{
    public class KNmSenreTests
    {
        [Fact]
        public void UnaLlamadaAntesDeSetAppserverLlegaComoCOMException()
        {
            var senre = new KNmSenre();
            Assert.Throws<COMException>(() => senre.BuscarFechaServidor());
        }
    }
}
