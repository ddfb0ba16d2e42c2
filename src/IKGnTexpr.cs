/*
 * Declares the COM-visible contract, under a fixed interface GUID, through which COM clients set
 * the server address, log in, and call the generic, SQL, date, path, company and output operations
 * that KGnTexpr forwards to its remote service.
 */
using System;
using System.Runtime.InteropServices;
namespace KGnTexprBD
{
    [ComVisible(true)]
    [Guid("A659D22B-57E7-4793-91B5-39F12146F137")]
    public interface IKGnTexpr
    {
        void Set_Appserver(string pStServidor, string pStPuerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
};
