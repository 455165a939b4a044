/*
 * The users connected to a Connector, keyed by their id. Connections add and remove users from
 * their own threads, so each access locks the collection.
 */
using System.Collections.ObjectModel;

namespace UseFullFunctions.Engines.ServerClient
{
    public class UserCollection : KeyedCollection<int, User>
    {
        protected override int GetKeyForItem(User item)
        {
            return item.Id;
        }

        /// <summary>
        /// Gets the user with the given id, or null when no such user is connected.
        /// </summary>
        public User GetUserFromId(int id)
        {
            lock (this)
                return this.Contains(id) ? this[id] : null;
        }
    }
}
