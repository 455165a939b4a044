/*
 * A peer connected to a Connector. The Connector gives each new connection a user with its own
 * id, which stays the same as long as the connection lives.
 */
namespace UseFullFunctions.Engines.ServerClient
{
    public class User
    {
        private int id;

        /// <summary>
        /// The id of this user, used as MessageRootCookie.RemoteId of its messages.
        /// </summary>
        public int Id
        {
            get { return this.id; }
            private set { this.id = value; }
        }

        internal User(int id)
        {
            this.Id = id;
        }
    }
}
