using WebSocketSharp.Server;

namespace BelvoLin
{
    public class Mystock : WebSocketBehavior
    {
        /// <summary>
        /// Makes the protected WebSocketBehavior.Send callable from outside, so another session's
        /// socket can receive relayed data.
        /// </summary>
        public void senddata(string data)
        {
            base.Send(data);
        }
    }
}
