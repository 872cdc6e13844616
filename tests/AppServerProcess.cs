using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using KNmProyeBD;
using Xunit;

/// <summary>
/// Runs the stand-in application server (stubs/AppServer) as a process on a free loopback port,
/// serving the providers EMPLEADOS and NOMINA, and keeps the lines that the
/// running process prints.
/// </summary>
public sealed class AppServerProcess : IDisposable
{
    private readonly List<string> lines = new List<string>();
    private Process process;
    public readonly string Port;

    public AppServerProcess()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
        listener.Stop();
        Start();
    }

    public void Start()
    {
        lock (lines) lines.Clear();
        string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppServer.exe");
        process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Port + " EMPLEADOS NOMINA")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true
        });
        Assert.StartsWith("Listening", process.StandardOutput.ReadLine());
        StreamReader output = process.StandardOutput;
        new Thread(() =>
        {
            string line;
            while ((line = output.ReadLine()) != null)
                lock (lines) lines.Add(line);
        }) { IsBackground = true }.Start();
    }

    /// <summary>Waits up to five seconds for the server to print a line that holds text.</summary>
    public bool Printed(string text)
    {
        for (int i = 0; i < 50; i++)
        {
            lock (lines)
                if (lines.Exists(line => line.Contains(text)))
                    return true;
            Thread.Sleep(100);
        }
        return false;
    }

    public KNmProye Connect()
    {
        KNmProye bridge = new KNmProye();
        bridge.Set_Appserver("localhost", Port);
        object dataOut;
        string error;
        Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
        return bridge;
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
    }
}
