// Stand-in for the application server: hosts ProyeService at the address that ServiceWrapper
// builds, prints one line when it listens and one per call, and runs until it is stopped.
// Start: AppServer.exe PORT PROVIDER...
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmProyeBD.ServiceReference;

namespace AppServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            ProyeService.Providers = args.Skip(1).ToArray();
            string address = "net.tcp://localhost:" + args[0] + "/" + typeof(IProyeWcfService).Name;
            ServiceHost host = new ServiceHost(typeof(ProyeService));
            host.AddServiceEndpoint(typeof(IProyeWcfService), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            Console.WriteLine("Listening on " + address + " for providers " + string.Join(",", ProyeService.Providers));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
