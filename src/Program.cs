/*
 * Starts a WebSocket server on the port from the first argument or 8181, serves Mystock at the
 * root path, and logs the start message to the console and the log.
 */
using System;
using System.Threading;
using WebSocketSharp.Server;

namespace BelvoLin
{
    public class Program
    {
        /// <summary>
        /// 启动打印中转服务，端口取第一个参数，默认 8181
        /// </summary>
        public static void Main(string[] args)
        {
            // int.Parse throws on a non-numeric argument, so startup fails.
            int port = args.Length > 0 ? int.Parse(args[0]) : 8181;
            WebSocketServer server = new WebSocketServer(port);
            server.AddWebSocketService<Mystock>("/");
            server.Start();
            string msg = "打印服务已启动，监听端口：" + port;
            Console.WriteLine(msg);
            Loger.WriteLog(msg);
            // 不读控制台，一直运行到进程被结束
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
