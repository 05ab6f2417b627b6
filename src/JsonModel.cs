/*
 * Plain data classes read from and written to JSON through Newtonsoft.Json; when serialized, each
 * key is the property name exactly as spelled, so lower-case members such as waybillCode produce
 * lower-case keys. A print request nests as PrintRequest, then Task, then a list of Documents
 * whose contents are loosely typed. Waybill details group under Data as sender, recipient, package
 * and routing parts. PrintItemResponse is the reply envelope that the relay builds itself or
 * forwards from a print client.
 */
using System.Collections.Generic;

namespace BelvoLin
{
    /// <summary>
    /// Credentials that identify a user; the relay matches a session only when all three values are
    /// equal.
    /// </summary>
    public class UserInfo
    {
        public string CompanyID { get; set; }
        public string UserCode { get; set; }
        public string Password { get; set; }
    }
    public class Items
    {
        public string count { get; set; }
        public string name { get; set; }
    }

    public class PackageInfo
    {
        public List<Items> items { get; set; }
        public string volume { get; set; }
        public string weight { get; set; }
    }

    public class Address
    {
        public string city { get; set; }
        public string detail { get; set; }
        public string district { get; set; }
        public string province { get; set; }
    }

    public class Recipient
    {
        public Address address { get; set; }
        public string mobile { get; set; }
        public string name { get; set; }
        public string phone { get; set; }
    }

    /// <summary>
    /// This class and the other empty routing classes declare no members, so deserializing an
    /// object into one keeps the instance and drops every field it carried.
    /// </summary>
    public class Consolidation
    {
    }

    public class Origin
    {
        public string code { get; set; }
    }

    public class ReceiveBranch
    {
    }

    public class Sortation
    {
        public string name { get; set; }
    }

    public class StartCenter
    {
    }

    public class TerminalCenter
    {
    }

    public class RoutingInfo
    {
        public Consolidation consolidation { get; set; }
        public Origin origin { get; set; }
        public ReceiveBranch receiveBranch { get; set; }
        public Sortation sortation { get; set; }
        public StartCenter startCenter { get; set; }
        public TerminalCenter terminalCenter { get; set; }
    }
    public class Sender
    {
        public Address address { get; set; }
        public string mobile { get; set; }
        public string name { get; set; }
        public string phone { get; set; }
    }

    public class ShippingOption
    {
        public string code { get; set; }
        public string title { get; set; }
    }

    public class Data
    {
        public string _dataFrom { get; set; }
        public string cpCode { get; set; }
        public string needEncrypt { get; set; }
        public PackageInfo packageInfo { get; set; }
        public string parent { get; set; }
        public Recipient recipient { get; set; }
        public RoutingInfo routingInfo { get; set; }
        public Sender sender { get; set; }
        public ShippingOption shippingOption { get; set; }
        public string waybillCode { get; set; }
    }

    public class Documents
    {
        /// <summary>
        /// The list starts empty rather than null, so a new instance can be filled at once;
        /// Newtonsoft.Json's default handling adds deserialized items into this existing list.
        /// </summary>
        public Documents()
        {
            contents = new List<object>();
        }
        public string documentID { get; set; }
        /// <summary>
        /// Elements are typed as object, so deserialized entries come back as Newtonsoft.Json
        /// tokens or primitive values rather than a fixed class.
        /// </summary>
        public List<object> contents { get; set; }
    }

    /// <summary>
    /// Inside this namespace the name Task resolves to this class, not to
    /// System.Threading.Tasks.Task.
    /// </summary>
    public class Task
    {
        public Task()
        {
            documents = new List<Documents>();
        }
        public string taskID { get; set; }
        public bool preview { get; set; }
        public string printer { get; set; }
        public string previewType { get; set; }
        public string firstDocumentNumber { get; set; }
        public string totalDocumentCount { get; set; }
        public List<Documents> documents { get; set; }
    }

    public class PrintRequest
    {
        public string cmd { get; set; }
        public string requestID { get; set; }
        public string version { get; set; }
        public Task task { get; set; }
    }

    public class PrintItemResponse 
    {
        public string CompanyID { get; set; }
        public string UserCode { get; set; }
        public string cmd { get; set; }
        public string Body { get; set; }

        /// <summary>
        /// answer in Mystock never sets this, so the relay's own login and error replies carry it
        /// as null.
        /// </summary>
        public PrintResponse printResponse { get; set; }
        /// <summary>
        /// 返回登录验证信息
        /// </summary>
        public string errormsg { get; set; }
        /// <summary>
        /// 错误信息编码
        /// </summary>
        public string errorcode { get; set; }

        /// <summary>
        /// 请求时间
        /// </summary>
        public string sendTime { get; set; }
        /// <summary>
        /// 登录信息
        /// </summary>
        public List<Login> login { get; set; }

        /// <summary>
        /// JsonIgnore keeps the session list, whose entries hold live connection objects, out of
        /// every written reply, and it is also never filled from incoming JSON.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public List<UserSession> session { get; set; }
    }


    public class Login
    {
        public string CompanyID { get; set; }
        public string CompanyCode { get; set; }
        public string CompanyName { get; set; }
    }
    public class PrintResponse 
    {
        public string cmd { get; set; }
        public string requestID { get; set; }
        public string taskID { get; set; }
        public string status { get; set; }
        public string previewURL { get; set; }

        /// <summary>
        /// Stays null when the incoming JSON has no such key.
        /// </summary>
        public string[] previewImage { get; set; }
    }
}
