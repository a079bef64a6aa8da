// Does the COM client's part: host, port, user and password, then any values for Generic.
using System;
using System.Linq;
using KGnFadocBD;

class Program
{
    static void Main(string[] args)
    {
        using (KGnFadoc servidor = new KGnFadoc())
        {
            // args[0] and args[1] are the host and port. The login at args[2] and args[3] has to
            // return 0 before any other call is made, and any other result ends the program.
            servidor.Set_Appserver(args[0], args[1]);
            object datosSalida;
            string error;
            int login = servidor.ProgramLogin(new object[] { args[2], args[3] }, out datosSalida, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + error);
            if (login != 0)
                return;
            Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
            // Every argument after the fourth goes to Generic as a string. The output is cast to
            // an array and printed as a comma-separated list in braces.
            int generic = servidor.Generic(args.Skip(4).ToArray<object>(), out datosSalida);
            Console.WriteLine("Generic: " + generic + " {" + string.Join(", ", (object[])datosSalida) + "}");
        }
    }
}
