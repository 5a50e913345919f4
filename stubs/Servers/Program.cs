// Starts the stand-in servers (car-alarm server on TCP 8082, tracking service on 8090, HTTPS through the proxy) for the cars of the JSON file args[0].
using System;

namespace MagnuM.Servers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var cars = CarsFile.Load(args[0]);
            using var carServer = CarServer.Start(cars, 8082);
            using var trackingServer = TrackingServer.Start(cars, 8090);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
            }
        }
    }
}
