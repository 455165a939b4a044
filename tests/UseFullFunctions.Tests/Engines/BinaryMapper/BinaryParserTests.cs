/*
 * Round-trips values through BinaryParser and checks what comes back. The small types declared
 * here each carry one case: shared references, null members, collections, FixedType members,
 * enums, dates, structs and characters beyond Latin-1. Each test saves with one parser and loads
 * with a second, fresh one, so the loaded value can only come from the stream. Both parsers come
 * from NewParser, so both know the same assembly. Most tests go through a MemoryStream via
 * RoundTrip; one goes through a temporary file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UseFullFunctions.Engines.BinaryMapper;
using UseFullFunctions.Misc;
using Xunit;

namespace UseFullFunctions.Tests.Engines.BinaryMapper
{
	/// <summary>
	/// Enum stored as a property in Values and as a NonSerialized field in Unwalked.
	/// </summary>
	public enum Shade { Light, Dark }

	/// <summary>
	/// Smallest reference type: its one int shows whether a loaded object kept its state, and
	/// Assert.Same on it checks shared references.
	/// </summary>
	public class Leaf
	{
		public int X { get; set; }
	}

	/// <summary>
	/// Implements iLoadSaveAble by handing its bytes over unchanged, so a Blob member shows whether
	/// its own byte form survives the round trip.
	/// </summary>
	public class Blob : iLoadSaveAble
	{
		/// <summary>
		/// Starts as an empty array rather than null, so Save on a fresh Blob returns zero bytes.
		/// </summary>
		public byte[] Bytes = new byte[0];
		public byte[] Save() { return Bytes; }
		public void Load(byte[] data) { Bytes = data; }
	}

	/// <summary>
	/// Mixes properties and fields: Text and Again get equal strings, and First to Fourth get
	/// shared Leafs.
	/// </summary>
	public class Node
	{
		public int Number { get; set; }
		public string Text { get; set; }
		public string Again { get; set; }
		public Leaf Child { get; set; }
		public Blob Own { get; set; }
		/// <summary>
		/// Set to "x" before saving in the file test, which expects null after loading.
		/// </summary>
		[IgnoreContent]
		public string Skipped { get; set; }
		/// <summary>
		/// Four fields let two instances each appear twice in the interleaved order a, b, b, a.
		/// </summary>
		public Leaf First;
		public Leaf Second;
		public Leaf Third;
		public Leaf Fourth;
	}

	/// <summary>
	/// Fields marked NonSerialized are still expected back after loading, beside unmarked
	/// dictionaries, nested lists and a string shared between a list and a plain field.
	/// </summary>
	public class Collections
	{
		[NonSerialized]
		public List<string> Names;
		[NonSerialized]
		public int[] Numbers;
		[NonSerialized]
		public Dictionary<string, int> Counts;
		public Dictionary<string, int> Serialized;
		public List<List<int>> Nested;
		public List<List<Leaf>> NestedLeaves;
		public List<string> Colors;
		public string Favourite;
		public Dictionary<string, Leaf> Leaves;
	}

	/// <summary>
	/// FixedType with no argument, with the type held by an object field, and with a collection
	/// type plus its element type.
	/// </summary>
	public class Fixed
	{
		[FixedType]
		public Leaf Plain { get; set; }
		[FixedType]
		public StringSaveFormat StringEncoding { get; set; }
		[FixedType(typeof(Leaf))]
		public object Declared;
		[NonSerialized]
		[FixedType(typeof(List<Leaf>), typeof(Leaf))]
		public List<Leaf> Items;
	}

	/// <summary>
	/// Struct holding a reference member, which one test leaves null.
	/// </summary>
	public struct Spot
	{
		public int X;
		public string Name;
	}

	public struct Stamp
	{
		public DateTime At;
		public int Count;
	}

	/// <summary>
	/// Struct holding a char, so characters outside Latin-1 are checked inside a struct.
	/// </summary>
	public struct Letter
	{
		public char Sign;
		public int Count;
	}

	/// <summary>
	/// The same char check, once inside a struct and once as a NonSerialized field of its own.
	/// </summary>
	public class Letters
	{
		public Letter Letter;
		[NonSerialized]
		public char Alone;
	}

	public class Unwalked
	{
		[NonSerialized]
		public Shade Shade;
		[NonSerialized]
		public DateTime When;
		public Stamp Stamp;
	}

	public class Values
	{
		public Shade Shade { get; set; }
		public DateTime When { get; set; }
		public Spot Where;
	}

	public class BinaryParserTests
	{
		/// <summary>
		/// Registers the assembly that holds Node and every other type of this file; saver and
		/// loader are both made here, so they know the same types.
		/// </summary>
		static BinaryParser NewParser()
		{
			var parser = new BinaryParser();
			parser.AddLoadedAssembly(typeof(Node));
			return parser;
		}

		/// <summary>
		/// Position is set back to 0 so the loader reads from the start of what the saver wrote.
		/// </summary>
		static T RoundTrip<T>(T value)
		{
			var saver = NewParser();
			saver.SetValue(value);
			var stream = new MemoryStream();
			saver.SaveValue(stream);
			stream.Position = 0;
			var loader = NewParser();
			loader.LoadValue(stream);
			// The cast is why RoundTrip<Node>(null) works: a null result casts to any reference
			// type.
			return (T)loader.GetValue();
		}

		[Fact]
		public void SavesObjectToFileAndLoadsItBack()
		{
			// GetTempFileName creates the file; the finally block deletes it whether the asserts
			// pass or not.
			string path = Path.GetTempFileName();
			try
			{
				var saver = NewParser();
				saver.StringEncoding = StringSaveFormat.UTF8;
				saver.SetValue(new Node { Number = 7, Text = "Grüße", Child = new Leaf { X = 3 }, Own = new Blob { Bytes = new byte[] { 1, 2 } }, Skipped = "x" });
				saver.SaveValue(path);
				var loader = NewParser();
				// The loader gets the same StringEncoding as the saver, so "Grüße" with its
				// non-ASCII letters must come back whole.
				loader.StringEncoding = StringSaveFormat.UTF8;
				loader.LoadValue(path);
				var node = (Node)loader.GetValue();
				Assert.Equal(7, node.Number);
				Assert.Equal("Grüße", node.Text);
				Assert.Equal(3, node.Child.X);
				Assert.Equal(new byte[] { 1, 2 }, node.Own.Bytes);
				Assert.Null(node.Skipped);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void NullMembersAndNullRootLoad()
		{
			var node = RoundTrip(new Node { Number = 1 });
			Assert.Null(node.Text);
			Assert.Null(node.Child);
			Assert.Null(node.First);
			// A null root must survive as well; it comes back as a null Node.
			Assert.Null(RoundTrip<Node>(null));
		}

		[Fact]
		public void SharedObjectsAndStringLiteralsLoadAsOne()
		{
			Leaf a = new Leaf { X = 1 }, b = new Leaf { X = 2 };
			// b is seen twice before a is seen again, so the two sources stand in the stream in another order than they are found to be shared
			var node = RoundTrip(new Node { Text = "same", Again = "same", First = a, Second = b, Third = b, Fourth = a, Child = new Leaf { X = 3 } });
			Assert.Equal("same", node.Text);
			Assert.Equal("same", node.Again);
			Assert.Equal(1, node.First.X);
			Assert.Equal(2, node.Second.X);
			// Text and Again are compared only by value, but First/Fourth and Second/Third must be
			// the very same instances after loading.
			Assert.Same(node.First, node.Fourth);
			Assert.Same(node.Second, node.Third);
			Assert.Equal(3, node.Child.X);
		}

		[Fact]
		public void CollectionsGoThroughTheirFillers()
		{
			// Names, Numbers and Counts are all NonSerialized, yet each is expected back with its
			// items in order.
			var loaded = RoundTrip(new Collections
			{
				Names = new List<string> { "a", "b" },
				Numbers = new[] { 4, 5 },
				Counts = new Dictionary<string, int> { { "x", 1 }, { "y", 2 } },
			});
			Assert.Equal(new[] { "a", "b" }, loaded.Names);
			Assert.Equal(new[] { 4, 5 }, loaded.Numbers);
			Assert.Equal(new Dictionary<string, int> { { "x", 1 }, { "y", 2 } }, loaded.Counts);
		}

		[Fact]
		public void ValueFirstMetInsideABinaryFormatterMemberLoads()
		{
			var colors = new List<string> { "red", "green" };
			// Favourite holds the same string instance as the list's first item.
			var loaded = RoundTrip(new Collections { Colors = colors, Favourite = colors[0] });
			Assert.Equal(new[] { "red", "green" }, loaded.Colors);
			Assert.Equal("red", loaded.Favourite);
		}

		[Fact]
		public void DictionaryOfTheCallersClassLoads()
		{
			var leaf = new Leaf { X = 1 };
			// Both keys map to one Leaf, so the loaded dictionary must hold a single shared
			// instance.
			var loaded = RoundTrip(new Collections { Leaves = new Dictionary<string, Leaf> { { "a", leaf }, { "b", leaf } } });
			Assert.Equal(1, loaded.Leaves["a"].X);
			Assert.Same(loaded.Leaves["a"], loaded.Leaves["b"]);
		}

		[Fact]
		public void FixedTypeMembersLoadWithoutTypeIndex()
		{
			// UTF32 here is only an enum value in a FixedType property; it does not set the
			// parser's own encoding.
			var loaded = RoundTrip(new Fixed
			{
				Plain = new Leaf { X = 1 },
				StringEncoding = StringSaveFormat.UTF32,
				Declared = new Leaf { X = 2 },
				Items = new List<Leaf> { new Leaf { X = 3 }, new Leaf { X = 4 } },
			});
			Assert.Equal(1, loaded.Plain.X);
			Assert.Equal(StringSaveFormat.UTF32, loaded.StringEncoding);
			Assert.Equal(2, ((Leaf)loaded.Declared).X);
			// ConvertAll maps the loaded Leafs to their X values so that the order 3, 4 is
			// compared.
			Assert.Equal(new[] { 3, 4 }, loaded.Items.ConvertAll((l) => l.X));
		}

		[Fact]
		public void GenericTypesWithSeveralOrNestedArgumentsLoad()
		{
			// Dictionary<string, int> has two type arguments, and List<List<int>> has a generic
			// type inside another.
			var loaded = RoundTrip(new Collections
			{
				Serialized = new Dictionary<string, int> { { "k", 9 } },
				Nested = new List<List<int>> { new List<int> { 6 } },
			});
			Assert.Equal(9, loaded.Serialized["k"]);
			Assert.Equal(6, loaded.Nested[0][0]);
		}

		[Fact]
		public void TypesOfAnAddedAssemblyLoadInsideGenerics()
		{
			// Leaf appears only as a generic argument two levels deep.
			var loaded = RoundTrip(new Collections { NestedLeaves = new List<List<Leaf>> { new List<Leaf> { new Leaf { X = 8 } } } });
			Assert.Equal(8, loaded.NestedLeaves[0][0].X);
		}

		[Fact]
		public void EnumsAndDatesLoad()
		{
			// The date has no part below the second; the NonSerialized test adds ticks.
			var when = new DateTime(2020, 1, 2, 3, 4, 5);
			var loaded = RoundTrip(new Values { Shade = Shade.Dark, When = when });
			Assert.Equal(Shade.Dark, loaded.Shade);
			Assert.Equal(when, loaded.When);
		}

		[Fact]
		public void NonSerializedEnumsAndDatesAndAStructHoldingADateLoad()
		{
			// AddTicks(7) puts a part below the millisecond into the date, so it compares equal
			// only if every tick is kept.
			var when = new DateTime(2020, 1, 2, 3, 4, 5).AddTicks(7);
			var loaded = RoundTrip(new Unwalked { Shade = Shade.Dark, When = when, Stamp = new Stamp { At = when, Count = 4 } });
			Assert.Equal(Shade.Dark, loaded.Shade);
			Assert.Equal(when, loaded.When);
			Assert.Equal(when, loaded.Stamp.At);
			Assert.Equal(4, loaded.Stamp.Count);
		}

		[Fact]
		public void LettersBeyondLatin1InAStructOrNonSerializedMemberLoad()
		{
			// 'Ж' and '€' both lie above U+00FF, so a one-byte form of a char would lose them.
			var loaded = RoundTrip(new Letters { Letter = new Letter { Sign = 'Ж', Count = 2 }, Alone = '€' });
			Assert.Equal('Ж', loaded.Letter.Sign);
			Assert.Equal(2, loaded.Letter.Count);
			Assert.Equal('€', loaded.Alone);
		}

		[Fact]
		public void StructWithANullStringMemberLoads()
		{
			// Name is left null inside the struct, while X must still come back as 3.
			var loaded = RoundTrip(new Values { Where = new Spot { X = 3 } });
			Assert.Equal(3, loaded.Where.X);
			Assert.Null(loaded.Where.Name);
		}
	}
}
