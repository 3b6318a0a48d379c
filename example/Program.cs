// The client program's part: creates KNmSuspe as the COM client would, connects, logs in, applies a
// packet and reads it back, shows the server's date and disposes.
// Usage: mono example/bin/Debug/net48/Example.exe HOST PORT USER
using System;
using System.Text;
using KNmSuspeBD;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            KNmSuspe servidor = new KNmSuspe();
            servidor.Set_Appserver(args[0], args[1]);
            object datosOut;
            string error;
            int login = servidor.ProgramLogin(new object[] { args[2] }, out datosOut, out error);
            if (login == 1)
            {
                Console.WriteLine("ProgramLogin rechazado: " + error);
                return;
            }
            Console.WriteLine("ProgramLogin: " + login + ", usuario " + ((object[])datosOut)[0]);
            int errores, registros;
            object ownerData = "", parametros = DBNull.Value;
            servidor.AS_ApplyUpdates("Ejemplo", Encoding.UTF8.GetBytes("paquete de ejemplo"), 0, out errores, ref ownerData);
            object datos = servidor.AS_GetRecords("Ejemplo", -1, out registros, 0, "", ref parametros, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + registros + " paquete(s): " + Encoding.UTF8.GetString((byte[])datos));
            Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
            servidor.Dispose();
        }
    }
}
