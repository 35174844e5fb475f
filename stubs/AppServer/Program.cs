// Stands in for the application server that KNmRconc calls: hosts IKNmRconcWCF on net.tcp until it is killed.
namespace AppServer
{
    using System;
    using System.ServiceModel;
    using System.Threading;
    using KNmRconcBD.ServiceReference;

    public static class Program
    {
        public static ServiceHost Open(int port)
        {
            AppService.OpenDatabase();
            ServiceHost host = new ServiceHost(typeof(AppService));
            host.AddServiceEndpoint(typeof(IKNmRconcWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKNmRconcWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Open(args.Length > 0 ? int.Parse(args[0]) : 8523);
            Console.WriteLine("Listening on " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
