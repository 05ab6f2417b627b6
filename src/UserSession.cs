/*
 * Links one set of credentials to its sending connection and its print-client connection.
 */
namespace BelvoLin
{
    public class UserSession
    {
        public UserInfo user { get; set; }

        public Mystock sendStock { get; set; }

        public Mystock receiverStock { get; set; }
    }
}
