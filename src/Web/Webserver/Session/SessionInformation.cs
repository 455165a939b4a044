/*
 * Holds one session: its key as hex text and as bytes, its generation time, and a dictionary of
 * arbitrary per-session data.
 */
using System.Collections.Generic;

namespace UseFullFunctions.Web.Webserver.Session
{
    public class SessionInformation
    {
        public string HexKey { get; private set; }
        public byte[] ByteKey { get; private set; }
        public System.DateTime Generated { get; private set; }

        /// <summary>
        /// Starts empty; only the property is read-only, so entries can be added and removed
        /// freely.
        /// </summary>
        public Dictionary<object, object> Information { get; private set; }
        public SessionInformation(string hexkey, byte[] bytekey, System.DateTime generated)
        {
            this.HexKey = hexkey;
            this.ByteKey = bytekey;
            this.Generated = generated;
            this.Information = new Dictionary<object, object>();
        }
    }
}
