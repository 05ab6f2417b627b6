/*
 * Runs the real program through Main on a free loopback port and talks to it over WebSocket
 * clients. A login with Type 1 registers a printing client. A Type 0 message with the same
 * company, user and password should reach that client with MidDtm added, and the client's
 * printResponse should come back to the sender. Failures are answered with errorcode 1.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using Xunit;

namespace BelvoLin.Tests
{
    public class RelayTests
    {
        /// <summary>
        /// 用程序自己的入口在空闲的本机端口上启动服务
        /// </summary>
        static readonly int Port = Start();

        static int Start()
        {
            // Binding port 0 has the OS choose a free port. It is read back and then released so
            // the server can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Main never returns, so it runs on a background thread that does not keep the test
            // process alive.
            new Thread(() => Program.Main(new[] { port.ToString() })) { IsBackground = true }.Start();
            return port;
        }

        class Client
        {
            WebSocket ws;
            readonly BlockingCollection<string> received = new BlockingCollection<string>();

            public Client()
            {
                // The server may not be listening yet. Up to 50 attempts, 100 ms apart, each use a
                // new socket and ignore connect errors until one is open.
                for (int i = 0; i < 50 && (ws == null || ws.ReadyState != WebSocketState.Open); i++)
                {
                    if (i > 0) Thread.Sleep(100);
                    ws = new WebSocket("ws://127.0.0.1:" + Port + "/");
                    // Messages arrive on the socket's event thread and are queued for Next and
                    // GotNothing to take.
                    ws.OnMessage += (s, e) => received.Add(e.Data);
                    try { ws.Connect(); } catch (Exception) { }
                }
            }

            public void Send(object message)
            {
                // Strings go out unchanged, which allows raw non-JSON text. Any other object is
                // serialized to JSON.
                ws.Send(message as string ?? JsonConvert.SerializeObject(message));
            }

            public JObject Next()
            {
                string data;
                Assert.True(received.TryTake(out data, 5000), "没有收到消息");
                return JObject.Parse(data);
            }

            public bool GotNothing()
            {
                string data;
                // Returns true when nothing arrives within 500 ms.
                return !received.TryTake(out data, 500);
            }
        }

        static object Login(string user)
        {
            // Type 1 is the login of a printing client.
            return new { CompanyID = "C1", UserCode = user, Password = "pw", Type = 1 };
        }

        [Fact]
        public void Print_request_goes_to_printing_client_and_its_answer_back_to_sender()
        {
            Client printer = new Client(), sender = new Client();
            printer.Send(Login("job"));
            Assert.Equal("0", (string)printer.Next()["errorcode"]);

            JObject request = JObject.FromObject(new
            {
                CompanyID = "C1", UserCode = "job", Password = "pw", Type = 0,
                printRequest = new
                {
                    cmd = "print", requestID = "r1",
                    task = new
                    {
                        taskID = "t1",
                        documents = new object[]
                        {
                            new { documentID = "d1", contents = new object[] { new { waybillCode = "W1", recipient = new { name = "张三" } } } },
                            new { documentID = "d2", contents = new object[] { new { templateURL = "http://tpl", data = new[] { 1, 2 } }, "text" } }
                        }
                    }
                }
            });
            sender.Send(request.ToString());

            JObject relayed = printer.Next();
            Assert.False(string.IsNullOrEmpty((string)relayed["MidDtm"]));
            // Deep comparison checks that the nested documents, including mixed object and string
            // contents, pass through unchanged.
            Assert.True(JToken.DeepEquals(request["printRequest"]["task"]["documents"], relayed["printRequest"]["task"]["documents"]));

            printer.Send(new { CompanyID = "C1", UserCode = "job", printResponse = new { cmd = "print", requestID = "r1", taskID = "t1", status = "success" } });
            JObject answer = sender.Next();
            Assert.Equal("t1", (string)answer["printResponse"]["taskID"]);
            Assert.Equal("success", (string)answer["printResponse"]["status"]);
        }

        [Fact]
        public void Errors_are_answered_with_errorcode_1()
        {
            // 密码不同的发送端找不到已登录的打印客户端
            Client printer = new Client(), sender = new Client();
            printer.Send(Login("err"));
            printer.Next();
            // Only the password differs from the printer's login, which is enough for no logged-in
            // printing client to be found.
            sender.Send(new { CompanyID = "C1", UserCode = "err", Password = "other", Type = 0 });
            JObject answer = sender.Next();
            Assert.Equal("1", (string)answer["errorcode"]);
            Assert.Equal("打印客户端未登录", (string)answer["errormsg"]);
            // The failed request must not be passed on to the printer.
            Assert.True(printer.GotNothing());

            // 不是 JSON 的消息，之后同一连接照常服务
            Client client = new Client();
            client.Send("not json");
            Assert.Equal("1", (string)client.Next()["errorcode"]);
            client.Send(Login("err2"));
            Assert.Equal("0", (string)client.Next()["errorcode"]);
        }
    }
}
