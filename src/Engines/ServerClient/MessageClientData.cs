/*
 * The client data of a message: one serialized object, kept as bytes. Save and Load hand these
 * bytes to and from Message.Save and Message.Load; SetSerializeAble and GetSerializeAble turn a
 * [Serializable] object into these bytes and back.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace UseFullFunctions.Engines.ServerClient
{
    [Serializable]
    public class MessageClientData
    {
        private Message owner;
        private Byte[] data = new Byte[0];

        /// <summary>
        /// The message which holds this data.
        /// </summary>
        public Message Owner
        {
            get { return this.owner; }
            set { this.owner = value; }
        }

        public void Load(Byte[] data)
        {
            this.data = data;
        }

        public Byte[] Save()
        {
            return this.data;
        }

        /// <summary>
        /// Serializes a [Serializable] object as the data.
        /// </summary>
        public void SetSerializeAble(object value)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, value);
                this.data = ms.ToArray();
            }
        }

        /// <summary>
        /// Deserializes the data as an object of type T.
        /// </summary>
        public T GetSerializeAble<T>()
        {
            using (MemoryStream ms = new MemoryStream(this.data))
                return (T)new BinaryFormatter().Deserialize(ms);
        }
    }
}
