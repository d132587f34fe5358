// Plays the desktop client's part, which creates the bridge through COM: ComClient host port user password.
namespace ComClient
{
    using System;
    using AppServerBridge;

    static class Program
    {
        /// <summary>
        /// Prints the call name and its value: DBNull shows as "DBNull", an object[] as its length
        /// in brackets followed by one indented line per item, and anything else through string
        /// concatenation. For example, new object[] { "a", 7 } prints "call: [2]", then "  a" and "
        /// 7".
        /// </summary>
        static void Show(string call, object value)
        {
            var items = value as object[];
            Console.WriteLine(call + ": " + (value is DBNull ? "DBNull" : items == null ? value : "[" + items.Length + "]"));
            if (items != null)
                foreach (var item in items)
                    Console.WriteLine("  " + item);
        }

        static int Main(string[] args)
        {
            // Exactly four positional arguments are expected; with fewer, the indexing throws
            // before any server call.
            string host = args[0], port = args[1], user = args[2], password = args[3];
            var bridge = new AppServerComWrapper();
            // The server address is set before the first call that reaches it.
            bridge.Set_Appserver(host, port);
            object dataOut;
            string error;
            int code = bridge.ProgramLogin(new object[] { user, password }, out dataOut, out error);
            // Code 1 means the login was refused and error holds the reason; the program then
            // stops with exit code 1.
            if (code == 1)
            {
                Console.WriteLine("ProgramLogin refused: " + error);
                return 1;
            }
            Show("ProgramLogin", code);
            Show("  user", dataOut);

            Show("Generic", bridge.Generic(new object[] { user, password }, out dataOut));
            Show("  out", dataOut);
            Show("BuscarFechaServidor", bridge.BuscarFechaServidor());
            // ActualizarSalidas and AsignaEmpresa return nothing, so "done" is printed only if
            // they returned without throwing.
            bridge.ActualizarSalidas("SAL-" + user);
            Show("ActualizarSalidas", "done");
            bridge.BuscarPathProgramaArreglo(new object[] { "nomina", "reportes" }, "?user=" + user, "admin", user, out dataOut);
            Show("BuscarPathProgramaArreglo", dataOut);
            Show("GenerarRMT", bridge.GenerarRMT(new object[] { "RMT-" + user, port }));
            bridge.AsignaEmpresa(new object[] { "empresa-" + user });
            Show("AsignaEmpresa", "done");
            Show("EjecutarSQL", bridge.EjecutarSQL(new object[] { "SELECT nombre FROM usuarios WHERE codigo = @codigo", user }, out dataOut, out error));
            Show("  out", dataOut);
            Show("Procesar", bridge.Procesar(new object[] { "proceso", user, host }, out dataOut, out error));
            Show("  out", dataOut);
            Show("Progreso", bridge.Progreso(new object[] { "proceso-" + user }, out dataOut, out error));
            Show("  out", dataOut);

            int errors, records;
            // parameters starts as DBNull; the tests expect AS_GetRecords to give it back as an
            // empty string.
            object owner = user, parameters = DBNull.Value;
            Show("AS_ApplyUpdates", bridge.AS_ApplyUpdates("usuarios", "packet of " + user, -1, out errors, ref owner));
            Show("  errors", errors);
            Show("AS_GetRecords", bridge.AS_GetRecords("usuarios", -1, out records, 0, null, ref parameters, ref owner));
            Show("  records", records);
            Show("AS_GetProviderNames", bridge.AS_GetProviderNames());
            Show("AS_GetParams", bridge.AS_GetParams("usuarios", ref owner));
            Show("AS_DataRequest", bridge.AS_DataRequest("usuarios", new object[] { user, password }));
            Show("AS_RowRequest", bridge.AS_RowRequest("usuarios", "row of " + user, 1, ref owner));
            // AS_Execute answers only through its ref parameter, so parameters is reset before the
            // call and printed after it; against AppServerService it becomes "usuarios: UPDATE
            // usuarios SET activo = 1".
            parameters = user;
            bridge.AS_Execute("usuarios", "UPDATE usuarios SET activo = 1", ref parameters, ref owner);
            Show("AS_Execute", parameters);

            // Dispose closes the channel, so no calls can follow it.
            bridge.Dispose();
            return 0;
        }
    }
}
