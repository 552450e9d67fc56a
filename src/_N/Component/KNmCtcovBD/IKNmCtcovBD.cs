/*
 * Declares the COM-visible contract for script or native callers. Set_Appserver picks the server
 * endpoint and ProgramLogin sends login data. The remaining operations take loosely typed object
 * arguments and report status through int results and out parameters.
 */
using System;
using System.Runtime.InteropServices;


namespace KNmCtcovBD
{
    /// <summary>
    /// The fixed Guid identifies this interface to registered COM clients, so it must not change.
    /// </summary>
    [ComVisible(true)]
    [Guid("32F08D3F-2436-4BDC-94F2-DD77DDFB038E")]
    public interface  IKNmCtcov
    {
        void Set_Appserver(string pStUrlServidor, string pStServicio);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
        int ProcesarWeb(object pDataIn, out object pDataOut, out string pStError);
    }
}
