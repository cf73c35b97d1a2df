// Stand-in for the update service, another program that is not part of this project. It serves
// the update client's named pipe: to each client that connects it writes one line,
// "installed|latest", with the installed version from the registry (the Version the installer
// writes) and the latest version from its command line, then closes that connection.
using System.IO;
using System.IO.Pipes;
using Microsoft.Win32;

namespace GALNEREN.Update.Service
{
    static class Program
    {
        static void Main(string[] args)
        {
            string latest = args[0];
            while (true)
            {
                using (NamedPipeServerStream server = new NamedPipeServerStream("GALNEREN.Update.Service"))
                {
                    server.WaitForConnection();
                    string installed = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\DalriVan Systems Ltd\LSS v10", "Version", null) ?? "";
                    using (StreamWriter writer = new StreamWriter(server))
                        writer.WriteLine(installed + "|" + latest);
                }
            }
        }
    }
}
