/*
 * Request envelope read from WebSocket clients and forwarded to the print client. It inherits the
 * UserInfo credentials, so CompanyID, UserCode and Password sit at the top level of the JSON next
 * to the body and timing fields.
 */
using System;

namespace BelvoLin
{
    public class PrintItemRequest : UserInfo
    {
        public RequestBody Body { get; set; }

        public PrintRequest printRequest { get; set; }

        /// <summary>
        /// 请求开始时间
        /// </summary>
        public string SendDtm { get; set; }
        /// <summary>
        /// 运单发送到云打印时间
        /// </summary>
        public string MidDtm { get; set; }

        /// <summary>
        /// 云打印返回时间
        /// </summary>
        public string ReplayDtm { get; set; }

        /// <summary>
        /// Newtonsoft.Json writes this as a number by default, Send as 0 and Receip as 1, so a
        /// request without Type reads as Send.
        /// </summary>
        public ItemType Type { get; set; }
        /// <summary>
        /// 请求类型
        /// </summary>
        public enum ItemType
        {
            Send,
            Receip

        }

        /// <summary>
        /// 请求主信息
        /// </summary>
        public class RequestBody
        {
            public string cmd { get; set; }
            public string requestID { get; set; }
            public string version { get; set; }
            /// <summary>
            /// Here task is a plain string, whereas PrintRequest.task is a Task object.
            /// </summary>
            public string task { get; set; }
        
        }
    }
}
