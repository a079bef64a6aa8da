using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text.RegularExpressions;
using AppServer;
using KGnFadocBD;
using Xunit;

public class KGnFadocTests : IDisposable
{
    private readonly string puerto;
    private ServiceHost servidor;
    private readonly KGnFadoc fadoc = new KGnFadoc();

    public KGnFadocTests()
    {
        TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
        libre.Stop();
        servidor = ServidorSimulado.Abrir("127.0.0.1", puerto);
        fadoc.Set_Appserver("127.0.0.1", puerto);
    }

    public void Dispose()
    {
        servidor.Abort();
    }

    private int Login(string clave, out object datosSalida, out string error)
    {
        return fadoc.ProgramLogin(new object[] { "ana", clave }, out datosSalida, out error);
    }

    private void Login()
    {
        object datosSalida;
        string error;
        Assert.Equal(0, Login("secreto", out datosSalida, out error));
    }

    /// <summary>
    /// The new host has no logged-in session, so the client's next call meets a server that must be
    /// logged into again.
    /// </summary>
    private void ReiniciarServidor()
    {
        servidor.Abort();
        servidor = ServidorSimulado.Abrir("127.0.0.1", puerto);
    }

    // Console.Out while a call runs; the first line the stand-in prints, the call's own, runs
    // alRecibir in the server's operation.
    private class Corte : StringWriter
    {
        public Action alRecibir;

        public override void WriteLine(string linea)
        {
            base.WriteLine(linea);
            // The action is taken and cleared before it runs, so it fires on the first line only,
            // even if it prints a line itself.
            Action accion = alRecibir;
            alRecibir = null;
            if (accion != null)
                accion();
        }
    }

    // What the stand-in prints while the call runs.
    private static string Registro(Action llamada, Action alRecibir = null)
    {
        TextWriter anterior = Console.Out;
        StringWriter registro = new Corte { alRecibir = alRecibir };
        Console.SetOut(registro);
        try { llamada(); }
        finally { Console.SetOut(anterior); }
        return registro.ToString();
    }

    [Fact]
    public void ProgramLogin_acepta_y_rechaza()
    {
        object datosSalida;
        string error;
        Assert.Equal(0, Login("secreto", out datosSalida, out error));
        Assert.Equal(new object[] { "ana" }, (object[])datosSalida);
        Assert.Equal(1, Login("", out datosSalida, out error));
        Assert.Equal("Usuario o contraseña vacíos", error);
    }

    [Fact]
    public void AS_ApplyUpdates_guarda_y_devuelve_DBNull()
    {
        Login();
        object owner = null;
        int errores;
        Assert.Equal(DBNull.Value, fadoc.AS_ApplyUpdates("Aplicados", "delta", -1, out errores, ref owner));
        int registros;
        object parametros = DBNull.Value;
        Assert.Equal("delta", fadoc.AS_GetRecords("Aplicados", -1, out registros, 0, "", ref parametros, ref owner));
    }

    [Fact]
    public void AS_GetProviderNames_y_AS_GetParams_leen_lo_guardado()
    {
        Login();
        object owner = null;
        int errores;
        fadoc.AS_ApplyUpdates("Proveedor", 7, 0, out errores, ref owner);
        // The provider store is static and shared by every test in the process, so other names may
        // be present; hence Contains rather than Equal.
        Assert.Contains("Proveedor", ((string)fadoc.AS_GetProviderNames()).Split(','));
        Assert.Equal("Int32", fadoc.AS_GetParams("Proveedor", ref owner));
    }

    [Fact]
    public void AS_GetRecords_envia_texto_y_parametros()
    {
        Login();
        object owner = null;
        int registros;
        object parametros = DBNull.Value;
        fadoc.AS_GetRecords("Registros", -1, out registros, 0, null, ref parametros, ref owner);
        Assert.Equal(" {}", owner);
        Assert.Equal(1, registros);
        parametros = 5;
        fadoc.AS_GetRecords("Registros", -1, out registros, 0, " select ", ref parametros, ref owner);
        Assert.Equal("select {5}", owner);
        Assert.Equal("", parametros);
        parametros = new object[] { 1, "a" };
        fadoc.AS_GetRecords("Registros", -1, out registros, 0, "select", ref parametros, ref owner);
        Assert.Equal("select {1, a}", owner);
        Assert.Equal(2, registros);
        Assert.Equal("", parametros);
    }

    [Fact]
    public void AS_DataRequest_y_Generic_envian_DBNull_como_vacio()
    {
        Login();
        Assert.Equal("Datos {a, b}", fadoc.AS_DataRequest("Datos", new object[] { "a", "b" }));
        Assert.Equal("Datos {}", fadoc.AS_DataRequest("Datos", DBNull.Value));
        object datosSalida;
        // Generic also sends DBNull as one empty string, so the count is 1 and the echo is {""}.
        Assert.Equal(1, fadoc.Generic(DBNull.Value, out datosSalida));
        Assert.Equal(new object[] { "" }, (object[])datosSalida);
    }

    [Fact]
    public void AS_RowRequest_devuelve_la_fila()
    {
        Login();
        object owner = null;
        Assert.Equal("fila", fadoc.AS_RowRequest("Filas", "fila", 3, ref owner));
        Assert.Equal(3, owner);
    }

    [Fact]
    public void Las_operaciones_void_llegan_al_servidor()
    {
        Login();
        object parametros = "p1";
        object owner = null;
        Assert.Contains("AS_Execute(Ejecutar, update, p1, null)", Registro(() => fadoc.AS_Execute("Ejecutar", "update", ref parametros, ref owner)));
        Assert.Contains("ActualizarSalidas(PROG1)", Registro(() => fadoc.ActualizarSalidas("PROG1")));
        Assert.Contains("AsignaEmpresa({E1})", Registro(() => fadoc.AsignaEmpresa(new object[] { "E1" })));
    }

    [Fact]
    public void Generic_devuelve_su_entrada()
    {
        Login();
        object datosSalida;
        Assert.Equal(2, fadoc.Generic(new object[] { "uno", "dos" }, out datosSalida));
        Assert.Equal(new object[] { "uno", "dos" }, (object[])datosSalida);
    }

    [Fact]
    public void BuscarFechaServidor_da_la_hora_del_servidor()
    {
        Login();
        // The server's DateTime.Now comes from the same machine, so a minute either way is enough.
        Assert.InRange(fadoc.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void BuscarPathProgramaArreglo_y_GenerarRMT()
    {
        Login();
        object datosSalida;
        fadoc.BuscarPathProgramaArreglo(new object[] { "P1" }, "?x", "A", "ana", out datosSalida);
        Assert.Equal(new object[] { "A/ana/P1?x" }, (object[])datosSalida);
        Assert.Equal(3, fadoc.GenerarRMT(new object[] { 1, 2, 3 }));
    }

    [Fact]
    public void EjecutarSQL_y_Add_ToDataBase()
    {
        Login();
        object datosSalida;
        string error;
        Assert.Equal(1, fadoc.EjecutarSQL(new object[] { "select 1" }, out datosSalida, out error));
        Assert.Equal(new object[] { "select 1" }, (object[])datosSalida);
        Assert.Equal(2, fadoc.AddEtapaFlujoToDataBase(new object[] { "etapa", 1 }, out datosSalida, out error));
        Assert.Equal(new object[] { "etapa", 1 }, (object[])datosSalida);
        Assert.Equal(1, fadoc.AddNoConformidadToDataBase(new object[] { "nc" }, out datosSalida, out error));
        Assert.Equal(new object[] { "nc" }, (object[])datosSalida);
    }

    [Fact]
    public void Dispose_cierra_el_canal()
    {
        Login();
        fadoc.Dispose();
        object datosSalida;
        // After Dispose, the test expects each call to fail as a COMException whose message begins
        // with the full name of ObjectDisposedException.
        COMException ex = Assert.Throws<COMException>(() => fadoc.Generic(new object[] { 1 }, out datosSalida));
        Assert.StartsWith(typeof(ObjectDisposedException).FullName, ex.Message);
    }

    [Fact]
    public void Un_fallo_del_servidor_llega_como_COMException()
    {
        COMException ex = Assert.Throws<COMException>(() => fadoc.BuscarFechaServidor());
        Assert.Contains("no ha iniciado sesión", ex.Message);
    }

    [Fact]
    public void Reconecta_e_inicia_sesion_de_nuevo()
    {
        Login();
        ReiniciarServidor();
        object owner = null;
        int registros;
        object parametros = 1;
        // The session on the restarted server has not logged in, so this call succeeding means the
        // client logged in again by itself.
        fadoc.AS_GetRecords("Reconectar", -1, out registros, 0, "", ref parametros, ref owner);
        Assert.Equal(1, registros);
        // A write that reached the server before the connection dropped is not sent again.
        Action cortar = () => OperationContext.Current.Channel.Abort();
        object datosSalida;
        string error;
        string registro = Registro(() => Assert.Throws<COMException>(() => fadoc.EjecutarSQL(new object[] { "insert" }, out datosSalida, out error)), cortar);
        // Exactly one match means the write was not sent a second time after the drop.
        Assert.Single(Regex.Matches(registro, Regex.Escape("EjecutarSQL({insert})")));
        int errores;
        registro = Registro(() => Assert.Throws<COMException>(() => fadoc.AS_ApplyUpdates("Reconectar", "delta", 0, out errores, ref owner)), cortar);
        Assert.Single(Regex.Matches(registro, Regex.Escape("AS_ApplyUpdates(Reconectar")));
        Assert.Equal(1, fadoc.EjecutarSQL(new object[] { "select 1" }, out datosSalida, out error));
    }

    [Fact]
    public void Reconexion_con_login_rechazado()
    {
        object datosSalida;
        string error;
        Login();
        Login("", out datosSalida, out error);
        ReiniciarServidor();
        object owner = null;
        int errores;
        COMException ex = Assert.Throws<COMException>(() => fadoc.AS_ApplyUpdates("Rechazado", 1, 0, out errores, ref owner));
        Assert.Equal("Usuario o contraseña vacíos", ex.Message);
    }

    [Fact]
    public void Generic_no_reintenta()
    {
        Login();
        ReiniciarServidor();
        object datosSalida;
        // Unlike the other operations, Generic is expected to fail after the restart instead of
        // logging in again. Its message starts with an exception type name and ends with a text
        // asking the user to log in again.
        COMException ex = Assert.Throws<COMException>(() => fadoc.Generic(new object[] { 1 }, out datosSalida));
        Assert.StartsWith("System.", ex.Message);
        Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);
    }

    [Fact]
    public void ProgramLogin_sin_conexion_devuelve_0()
    {
        Login();
        // The server is aborted and not reopened. The test still expects 0 from the login, 0 as
        // the output value and a non-empty error text.
        servidor.Abort();
        object datosSalida;
        string error;
        Assert.Equal(0, Login("secreto", out datosSalida, out error));
        Assert.Equal(0, datosSalida);
        Assert.False(string.IsNullOrEmpty(error));
    }
}
