/*
 * Declares the COM-visible interface, under a fixed GUID, through which COM clients set the server
 * and port, log in and make the service calls. KNmSenre implements it by forwarding each call over
 * a WCF channel.
 */
using System; 
using System.Runtime.InteropServices;
namespace KNmSenreBD
{
    [ComVisible(true)]
    [Guid("01884C93-0E9E-4E4F-927B-D9F6F02D2A18")]
    public interface IKNmSenre
    {

        void Set_Appserver(string servidor, string puerto);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }


}
