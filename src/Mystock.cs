/*
 * Relays print jobs between two kinds of WebSocket connection that share the static sessions list.
 * A print client logs in with a Receip request and becomes the receiver of its session. A sending
 * connection with the same company, user code and password submits jobs, which are forwarded to
 * that receiver, and replies arriving on the receiver are passed back to the sender. Every message
 * is logged first, and a failure is answered on the same connection with error code 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace BelvoLin
{
    /// <summary>
    /// websocket-sharp creates one instance per connection, so the instance itself serves as the
    /// connection's identity in sessions.
    /// </summary>
    public class Mystock : WebSocketBehavior
    {
        /// <summary>
        /// 所有用户会话，多个连接线程共用，读写时加锁
        /// </summary>
        public static List<UserSession> sessions = new List<UserSession>();

        public void senddata(string data)
        {
            base.Send(data);
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            try
            {
                Loger.WriteLog(e.Data);
                UserSession session;
                lock (sessions)
                {
                    // A message on a connection already registered as a receiver is treated as a
                    // print client reply before any attempt is made to read it as a request.
                    session = sessions.FirstOrDefault(c => c.receiverStock == this);
                }
                // 打印客户端的返回，转给发送端
                if (session != null)
                {
                    // Round-tripping through PrintItemResponse keeps only its declared members,
                    // and session is dropped by JsonIgnore.
                    PrintItemResponse response = JsonConvert.DeserializeObject<PrintItemResponse>(e.Data);
                    session.sendStock.senddata(JsonConvert.SerializeObject(response));
                    return;
                }
                PrintItemRequest request = JsonConvert.DeserializeObject<PrintItemRequest>(e.Data);
                lock (sessions)
                {
                    // The first request with a new combination of the three credentials creates a
                    // session, whatever its Type.
                    session = sessions.FirstOrDefault(c => c.user.CompanyID == request.CompanyID && c.user.UserCode == request.UserCode && c.user.Password == request.Password);
                    if (session == null)
                    {
                        session = new UserSession { user = request };
                        sessions.Add(session);
                    }
                }
                if (request.Type == PrintItemRequest.ItemType.Receip)
                {
                    // 打印客户端登录
                    session.receiverStock = this;
                    answer(request.CompanyID, request.UserCode, "0", "登录成功");
                }
                else
                {
                    // Each send overwrites sendStock, so replies go back to the most recent
                    // sending connection for these credentials.
                    session.sendStock = this;
                    if (session.receiverStock == null)
                    {
                        answer(request.CompanyID, request.UserCode, "1", "打印客户端未登录");
                        return;
                    }
                    request.MidDtm = DateTime.Now.ToString();
                    string json = JsonConvert.SerializeObject(request);
                    session.receiverStock.senddata(json);
                    Loger.WriteLog("转发到打印客户端：" + json);
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLog(ex);
                answer(null, null, "1", ex.Message);
            }
        }

        /// <summary>
        /// 回复当前连接
        /// </summary>
        private void answer(string CompanyID, string UserCode, string errorcode, string errormsg)
        {
            // errorcode is 0 for a successful login and 1 for every failure answered in OnMessage.
            PrintItemResponse response = new PrintItemResponse
            {
                CompanyID = CompanyID,
                UserCode = UserCode,
                errorcode = errorcode,
                errormsg = errormsg,
                sendTime = DateTime.Now.ToString()
            };
            senddata(JsonConvert.SerializeObject(response));
        }
    }
}
