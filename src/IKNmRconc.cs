using System.Runtime.InteropServices;

// Declaracion de la interfaz
namespace KNmRconcBD
{
    // Guids de la interfaz de clase
    // NOTA:  Si se quiere crear el .TLB desde C#, cada vez que se cambie la
    //        interfaz o la clase se debe cambiar el GUID
    [ComVisible(true)]  
    [Guid("C34702F7-81F2-41B7-BD2A-FD656E34D272")]
    public interface IKNmRconc
    {
        /// <summary>
        /// Must be called before any other member, because it creates the channel they all use.
        /// ProgramLogin must follow so a lost connection can be restored.
        /// </summary>
        void Set_Appserver(string host, string port);
        /// <summary>
        /// Returns 1 on failure, with p_txtError holding the reason.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma,
                   string pStParams,
                   string pStTipUsua, 
                   string pStCodUsua, 
                   out object pDataOUT);
        
        int GenerarRMT(object pDataIN);
        
        void AsignaEmpresa (object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
