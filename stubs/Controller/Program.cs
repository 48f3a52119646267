// Stand-in for the building-automation controller, written from what the app sends: a Modbus slave on
// 127.0.0.1 that speaks Modbus TCP (MBAP) on one port and RTU frames (with the Modbus CRC) carried on a
// TCP byte stream on another (the Bluetooth stand-in passes the app's bytes there). It answers every slave
// address (the app uses 1, 0 and 0xF1). Runs until killed.
// Usage: Controller --product <folder> --tcp <port> --rtu <port> [--boot]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ObvaVex.Communication;

namespace Controller
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string product = Argument(args, "--product");
            int tcpPort = int.Parse(Argument(args, "--tcp"));
            int rtuPort = int.Parse(Argument(args, "--rtu"));
            bool boot = args.Contains("--boot");

            var slave = new ModbusSlave(product, boot);
            Listen(tcpPort, stream => ServeTcp(slave, stream));
            Listen(rtuPort, stream => ServeRtu(slave, stream));
            Console.WriteLine($"Controller listening on 127.0.0.1: Modbus TCP port {tcpPort}, RTU port {rtuPort}{(boot ? ", boot mode" : string.Empty)}");
            Thread.Sleep(Timeout.Infinite);
        }

        private static string Argument(string[] args, string name)
        {
            int index = Array.IndexOf(args, name);
            if (index < 0 || index + 1 >= args.Length)
            {
                throw new ArgumentException($"Missing {name}. Usage: Controller --product <folder> --tcp <port> --rtu <port> [--boot]");
            }
            return args[index + 1];
        }

        private static void Listen(int port, Action<NetworkStream> serve)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() =>
                    {
                        try
                        {
                            using (client)
                            {
                                serve(client.GetStream());
                            }
                        }
                        catch (IOException)
                        {
                            // The client went away
                        }
                    }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// MBAP: transaction id, protocol 0, length (unit and PDU), unit id, then the PDU
        /// </summary>
        private static void ServeTcp(ModbusSlave slave, NetworkStream stream)
        {
            var header = new byte[7];
            while (true)
            {
                stream.ReadExactly(header);
                var pdu = new byte[((header[4] << 8) | header[5]) - 1];
                stream.ReadExactly(pdu);
                var reply = slave.Handle(pdu);
                header[4] = (byte)((reply.Length + 1) >> 8);
                header[5] = (byte)(reply.Length + 1);
                stream.Write(header.Concat(reply).ToArray());
            }
        }

        /// <summary>
        /// RTU: slave address, PDU, CRC low byte first; a frame ends where the bytes received so far end with their CRC
        /// </summary>
        private static void ServeRtu(ModbusSlave slave, NetworkStream stream)
        {
            var frame = new List<byte>();
            var buffer = new byte[1024];
            int count;
            while ((count = stream.Read(buffer)) > 0)
            {
                frame.AddRange(buffer.Take(count));
                var bytes = frame.ToArray();
                if (bytes.Length < 4 || CommUtils.Crc16Modbus.Crc16(bytes.Length - 2, bytes) != (bytes[^2] | (bytes[^1] << 8)))
                {
                    continue;
                }
                frame.Clear();
                var reply = new[] { bytes[0] }.Concat(slave.Handle(bytes[1..^2])).ToArray();
                ushort crc = CommUtils.Crc16Modbus.Crc16(reply.Length, reply);
                stream.Write(reply.Concat(new[] { (byte)crc, (byte)(crc >> 8) }).ToArray());
            }
        }
    }
}
