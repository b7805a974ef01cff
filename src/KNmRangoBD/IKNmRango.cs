/*
 * Declares the COM-visible contract for this component, fixed by its Guid. COM clients bind to
 * these members, so changing a signature or the member order can break clients built against the
 * interface.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmRangoBD
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("84E89CE3-675F-4066-B8DE-B944DB771885")]
    public interface IKNmRango
    {
        /// <summary>
        /// Must be called before any other member, because the implementation builds its service
        /// channel here.
        /// </summary>
        void Set_Appserver(string pStServidor, string pStPuerto);
        /// <summary>
        /// Returns 1 on failure, with the reason in p_txtError.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
