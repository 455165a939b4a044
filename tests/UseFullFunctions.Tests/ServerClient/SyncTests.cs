/*
 * Runs two SyncManager ends over a loopback connection and checks three things: dataset changes
 * cross in both directions, closing the client raises ConnectionLost on the server, and the
 * receiver drops chunk sequences that break order or size. Pair builds the connected ends. State
 * queues whatever SetData hands it, so Next can wait for it. Part and Bytes build raw
 * SingleDatasetChanged messages that the client sends straight through its Connector. The last
 * test checks the byte form of Message and SyncMessage without any connection.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UseFullFunctions.Engines.ServerClient;
using UseFullFunctions.Engines.ServerClient.AutoSync;
using Xunit;

namespace UseFullFunctions.Tests.ServerClient
{
	public class SyncTests
	{
		/// <summary>
		/// A full chunk is 16384 bytes. The chunk test expects every chunk but the last to be
		/// exactly this long, and drops a chunk one byte longer.
		/// </summary>
		const int Chunk = 16 * 1024;

		class State : SyncClass
		{
			public byte[] Data = new byte[0];
			public BlockingCollection<byte[]> Received = new BlockingCollection<byte[]>();

			public State(SyncManager manager) : base(manager)
			{
				// Must match the SyncClassId "state" in Part's messages, just as the id 7 in Pair
				// matches its SyncManagerId, so hand-built messages reach this instance.
				GlobalId = "state";
			}

			protected override byte[] GetData() { return Data; }
			protected override void SetData(byte[] data) { Received.Add(data); }

			public byte[] Next()
			{
				byte[] data;
				// Waits at most 5000 ms, so the test fails instead of blocking forever when
				// nothing arrives.
				Assert.True(Received.TryTake(out data, 5000), "nothing received");
				return data;
			}
		}

		/// <summary>A server and a client connector on loopback, each with a SyncManager 7 and a State.</summary>
		class Pair : IDisposable
		{
			public Connector Server = new Connector(), Client = new Connector();
			public State ServerState, ClientState;

			public Pair()
			{
				// Port 0 lets the system pick a free port, which the client reads back from
				// LocalEndPoint.
				Server.Listen(IPAddress.Loopback, 0);
				Client.Connect(IPAddress.Loopback, Server.LocalEndPoint.Port);
				ServerState = new State(new SyncManager(Server, 7));
				ClientState = new State(new SyncManager(Client, 7));
				// Tests start only once the server has registered the client as a user.
				Assert.True(SpinWait.SpinUntil(() => Server.Users.Count == 1, 5000));
			}

			public void Dispose()
			{
				Client.Dispose();
				Server.Dispose();
			}
		}

		static byte[] Bytes(int count)
		{
			// Byte i is i * 7 cut to a byte; for example, i = 40 gives 280 - 256 = 24. Equal
			// counts give equal arrays, so concatenations can be compared with received buffers.
			return Enumerable.Range(0, count).Select(i => (byte)(i * 7)).ToArray();
		}

		static SyncMessage Part(int current, int max, int length)
		{
			var m = new SyncMessage { Type = SyncMessageType.SingleDatasetChanged };
			m.ClientData.SetSerializeAble(new SyncMessageData
			{
				SyncManagerId = 7, SyncClassId = "state",
				CurrentDataset = current, MaxDataset = max, DatasetBytes = Bytes(length)
			});
			return m;
		}

		[Fact]
		public void ChangedStateArrivesOnTheOtherEndBothWays()
		{
			using (var p = new Pair())
			{
				// 40000 bytes is more than two Chunk lengths (32768), so this covers data larger
				// than any single chunk the receiver accepts.
				p.ClientState.Data = Bytes(40000);
				p.ClientState.Changed();
				Assert.Equal(p.ClientState.Data, p.ServerState.Next());

				p.ServerState.Data = new byte[] { 1, 2, 3 };
				p.ServerState.Changed();
				Assert.Equal(p.ServerState.Data, p.ClientState.Next());
			}
		}

		[Fact]
		public void ClosingTheClientRaisesConnectionLostOnTheServer()
		{
			using (var p = new Pair())
			{
				var lost = new BlockingCollection<ConnectionLostEventArgument>();
				p.Server.ConnectionLost += (s, e) => lost.Add(e);
				var user = p.Server.Users.Single();
				// Only the client side is closed. The server has to notice on its own, raise
				// ConnectionLost carrying its connector and the lost user, and then drop that
				// user.
				p.Client.Dispose();

				ConnectionLostEventArgument arg;
				Assert.True(lost.TryTake(out arg, 5000));
				Assert.Same(p.Server, arg.Connector);
				Assert.Same(user, arg.Connection.User);
				Assert.True(SpinWait.SpinUntil(() => p.Server.Users.Count == 0, 5000));
			}
		}

		[Fact]
		public void ChunksOutOfOrderDropTheBuffer()
		{
			using (var p = new Pair())
			{
				// 3 before 2 drops chunk 1, so the following 2 and 3 are dropped too; the single
				// chunk after them is the first data to arrive.
				foreach (var m in new[] { Part(1, 3, Chunk), Part(3, 3, 10), Part(2, 3, Chunk), Part(3, 3, 10), Part(1, 1, 5) })
					p.Client.Send(m);
				// Next takes the oldest queued dataset, so this also shows that none of the
				// dropped chunks produced a delivery.
				Assert.Equal(Bytes(5), p.ServerState.Next());

				// A short chunk before the last, or one over 16 KiB, is dropped as well.
				foreach (var m in new[] { Part(1, 2, 10), Part(2, 2, 10), Part(1, 1, Chunk + 1), Part(1, 1, 6) })
					p.Client.Send(m);
				Assert.Equal(Bytes(6), p.ServerState.Next());

				foreach (var m in new[] { Part(1, 2, Chunk), Part(2, 2, 10) })
					p.Client.Send(m);
				// This is the valid shape: a full chunk, then a short last one, joined into 16384
				// + 10 = 16394 bytes.
				Assert.Equal(Bytes(Chunk).Concat(Bytes(10)), p.ServerState.Next());
			}
		}

		[Fact]
		public void MessageSaveAndLoadKeepReasonHeaderAndClientData()
		{
			var m = new Message { Reason = 5, HeaderBytes = new byte[] { 1, 2 } };
			m.ClientData.Load(new byte[] { 3, 4, 5, 6, 7 });
			var bytes = m.Save();
			// Seven payload bytes (two of header, five of client data) plus 12 more make up the
			// saved 19.
			Assert.Equal(19, bytes.Length);

			var loaded = new Message();
			loaded.Load(bytes);
			Assert.Equal(5, loaded.Reason);
			Assert.Equal(new byte[] { 1, 2 }, loaded.HeaderBytes);
			Assert.Equal(new byte[] { 3, 4, 5, 6, 7 }, loaded.ClientData.Save());
			// a length past the end throws
			Assert.Throws<EndOfStreamException>(() => new Message().Load(bytes.Take(9).ToArray()));

			var sync = new SyncMessage();
			sync.Load(Part(2, 3, 4).Save());
			Assert.Equal(SyncMessageType.SingleDatasetChanged, sync.Type);
			Assert.Equal(Bytes(4), sync.ClientData.GetSerializeAble<SyncMessageData>().DatasetBytes);
		}
	}
}
