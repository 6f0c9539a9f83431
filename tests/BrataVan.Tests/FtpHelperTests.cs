/*
 * Starts a local FTP server with Python's pyftpdlib on a free port, uploads a file through
 * FTP_Helper, and checks the file arrives in the served folder. It also checks that an upload into
 * a folder the server lacks reports failure.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using BrataVan.Helpers;
using Xunit;

namespace BrataVan.Tests;

public class FtpHelperTests
{
    [Fact]
    public void SaveFile_UploadsToTheGivenUrl()
    {
        var root = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(root, "docs"));
        var local = Path.Combine(Directory.CreateTempSubdirectory().FullName, "factura.txt");
        File.WriteAllText(local, "contenido");
        // Binding to port 0 lets the system pick a free port, and the listener is released so the
        // server can take it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        // The user and password FTP_Helper holds.
        using var server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
            $"-m pyftpdlib -i 127.0.0.1 -p {port} -u FTP_USERNAME -P FTP_PASSWORD -w -d \"{root}\"") { RedirectStandardError = true });
        // Standard error is read asynchronously so a full pipe cannot stall the server.
        server.BeginErrorReadLine();
        try
        {
            WaitForPort(port);
            // The backslash in the URL still lands the file in docs/factura.txt.
            Assert.True(new FTP_Helper().SaveFile(local, $"ftp://127.0.0.1:{port}/docs\\factura.txt"));
            Assert.Equal("contenido", File.ReadAllText(Path.Combine(root, "docs", "factura.txt")));
            // A folder the server does not have is a failed upload.
            Assert.False(new FTP_Helper().SaveFile(local, $"ftp://127.0.0.1:{port}/sin-carpeta/factura.txt"));
        }
        finally
        {
            // Kill(true) ends the whole process tree, even if an assertion failed.
            server.Kill(true);
        }
    }

    /// <summary>
    /// Polls up to 100 times at 100 ms; if the port never opens it returns anyway and the upload
    /// assertion fails.
    /// </summary>
    private static void WaitForPort(int port)
    {
        for (var i = 0; i < 100; i++)
        {
            try { using var client = new TcpClient("127.0.0.1", port); return; }
            catch (SocketException) { Thread.Sleep(100); }
        }
    }
}
