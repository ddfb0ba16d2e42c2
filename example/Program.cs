// Ejemplo: hace la parte del cliente Delphi con KGnTexpr.
// Uso: mono Example.exe maquina puerto usuario clave "texto sql"
using System;
using System.Text;
using KGnTexprBD;

namespace Example
{
    /// <summary>
    /// Connects to the server named by args[0] and args[1] first, then logs in, and only then makes
    /// the data calls.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var lServer = new KGnTexpr();
            lServer.Set_Appserver(args[0], args[1]);

            object lDataOut;
            string lError;
            int lRes = lServer.ProgramLogin(new object[] { args[2], args[3] }, out lDataOut, out lError);
            Console.WriteLine("ProgramLogin: " + lRes + " " + string.Join(",", (object[])lDataOut) + " " + lError);

            int lErrores, lRecs;
            // A DBNull params value goes out as a single empty text, which is how the tests see it
            // arrive and come back.
            object lOwner = null, lParams = DBNull.Value;
            // The delta is the UTF-8 bytes of the user and the SQL text joined by a semicolon, for
            // example "ana;select 1".
            object lDelta = Encoding.UTF8.GetBytes(args[2] + ";" + args[4]);
            lServer.AS_ApplyUpdates("dspEjemplo", lDelta, 0, out lErrores, ref lOwner);
            Console.WriteLine("AS_ApplyUpdates: errores " + lErrores);
            // The cast to byte[] expects the bytes stored by the AS_ApplyUpdates just above, as
            // the tests get back the packet they saved for a provider.
            var lPaquete = (byte[])lServer.AS_GetRecords("dspEjemplo", -1, out lRecs, 0, "", ref lParams, ref lOwner);
            Console.WriteLine("AS_GetRecords: " + lRecs + " " + Encoding.UTF8.GetString(lPaquete));

            // An empty SQL text comes back from the server as a COMException, not as a code in
            // lRes.
            lRes = lServer.EjecutarSQL(new object[] { args[4] }, out lDataOut, out lError);
            Console.WriteLine("EjecutarSQL: " + lRes + " " + string.Join(",", (object[])lDataOut) + " " + lError);
            // After Dispose the channel is closed and further calls throw a COMException.
            lServer.Dispose();
        }
    }
}
