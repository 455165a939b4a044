/*
 * Starts a WebServer on a loopback port with delegate-driven services and talks to it over raw
 * TCP. The tests check the response for a served HtmlDomDataSource, the request parts handed to a
 * service, the choice of service by importance and CanWorkWith, the 404 when none accepts, and
 * sessions found again by cookie. xUnit builds a new instance per test, so each test gets its own
 * server, which Dispose stops.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using UseFullFunctions.Web.HtmlDom;
using UseFullFunctions.Web.Webserver;
using Xunit;

namespace UseFullFunctions.Tests.Web
{
	public class WebServerTests : IDisposable
	{
		/// <summary>
		/// Each test sets the importance, which tasks are accepted, and the answer, all through
		/// plain delegates.
		/// </summary>
		class TestService : WebService
		{
			readonly Func<WebProgressTask, bool> accept;
			readonly Action<WebProgressTask> answer;

			public TestService(WebProgressImportance importance, Func<WebProgressTask, bool> accept, Action<WebProgressTask> answer)
				: base(WebServiceType.Http)
			{
				Importance = importance;
				this.accept = accept;
				this.answer = answer;
			}

			public override bool CanWorkWith(WebProgressTask task) { return accept(task); }
			public override void ProgressTask(WebProgressTask task) { answer(task); }
		}

		/// <summary>
		/// Port 0 leaves the choice to the system; the real port is read from Port after Start.
		/// </summary>
		readonly WebServer server = new WebServer(IPAddress.Loopback, 0);

		public void Dispose()
		{
			// This also runs after a test that has already called Stop itself.
			server.Stop();
		}

		void Start(params WebService[] services)
		{
			server.Services.AddRange(services);
			server.Start();
		}

		string Send(string request)
		{
			using (var client = new TcpClient())
			{
				client.Connect(IPAddress.Loopback, server.Port);
				var stream = client.GetStream();
				var bytes = Encoding.UTF8.GetBytes(request);
				stream.Write(bytes, 0, bytes.Length);
				// ReadToEnd returns only once the server closes the connection, so each call
				// carries one request and one full response.
				return new StreamReader(stream, Encoding.UTF8).ReadToEnd();
			}
		}

		static string Get(string path, string cookie = null)
		{
			// A request line, the Host header, an optional Cookie header, and the empty line that
			// ends the headers.
			return "GET " + path + " HTTP/1.1\r\nHost: 127.0.0.1\r\n" + (cookie == null ? "" : "Cookie: " + cookie + "\r\n") + "\r\n";
		}

		static Func<WebProgressTask, bool> Path(string path)
		{
			// An exact match on Path, which excludes the query string, as RequestPartsReachService
			// shows.
			return task => task.Path == path;
		}

		[Fact]
		public void ServesParsedPageOverLoopback()
		{
			var document = HtmlDomParser.ParseHtml("<html><body><p class=\"x\">Grüße</p></body></html>");
			Start(new TestService(WebProgressImportance.Normal, Path("/"), task => task.ResponseBody = new HtmlDomDataSource(document)));
			Assert.NotEqual(0, server.Port);

			var response = Send(Get("/"));
			Assert.StartsWith("HTTP/1.1 200 OK\r\n", response);
			// "Grüße" is 5 characters but 7 UTF-8 bytes, so this checks that Content-Length counts
			// encoded bytes.
			Assert.Contains("\r\nContent-Length: " + Encoding.UTF8.GetByteCount(document.Html) + "\r\n", response);
			Assert.EndsWith("\r\n\r\n" + document.Html, response);

			// After Stop nothing listens on the port any more.
			server.Stop();
			Assert.Throws<SocketException>(() => Send(Get("/")));
		}

		[Fact]
		public void RequestPartsReachService()
		{
			WebProgressTask seen = null;
			Start(new TestService(WebProgressImportance.Normal, Path("/post"), task => seen = task));

			// The lowercase content-length header is still honored, giving exactly the 11 body
			// bytes "hello=world".
			var response = Send("POST /post?a=1&b=2 HTTP/1.1\r\nHost: 127.0.0.1\r\ncontent-length: 11\r\n\r\nhello=world");
			Assert.StartsWith("HTTP/1.1 200 OK\r\n", response);
			Assert.Equal("POST", seen.Method);
			Assert.Equal("a=1&b=2", seen.Query);
			// Header lookup ignores case, so "HOST" finds Host.
			Assert.Equal("127.0.0.1", seen.RequestHeaders["HOST"]);
			Assert.Equal("hello=world", Encoding.UTF8.GetString(seen.RequestBody));
		}

		[Fact]
		public void MoreImportantServiceAnswersFirst()
		{
			Func<string, Action<WebProgressTask>> answer = name => task => task.ResponseHeaders["X-Service"] = name;
			// The High service is listed second, yet it answers /both.
			Start(
				new TestService(WebProgressImportance.Normal, task => true, answer("normal")),
				new TestService(WebProgressImportance.High, Path("/both"), answer("high")));

			Assert.Contains("\r\nX-Service: high\r\n", Send(Get("/both")));
			// The more important service declines, so the next one that accepts answers.
			Assert.Contains("\r\nX-Service: normal\r\n", Send(Get("/other")));
		}

		[Fact]
		public void NoServiceGives404()
		{
			Start(new TestService(WebProgressImportance.High, Path("/"), task => task.ResponseHeaders["X-Service"] = "root"));

			var response = Send(Get("/missing"));
			Assert.StartsWith("HTTP/1.1 404 ", response);
			Assert.Contains("\r\nContent-Length: 0\r\n", response);
			// The declining service leaves no header behind, and the body is empty.
			Assert.DoesNotContain("X-Service", response);
		}

		[Fact]
		public void CookieFindsSameSession()
		{
			Start(new TestService(WebProgressImportance.Normal, task => true, task =>
			{
				object count;
				task.Session.Information.TryGetValue("count", out count);
				task.Session.Information["count"] = (count == null ? 0 : (int)count) + 1;
				task.ResponseHeaders["X-Count"] = task.Session.Information["count"].ToString();
			}));

			var first = Send(Get("/"));
			// The session key is 32 uppercase hex digits inside the first response's Set-Cookie
			// header.
			var cookie = Regex.Match(first, "\r\nSet-Cookie: (session=[0-9A-F]{32});").Groups[1].Value;
			Assert.NotEmpty(cookie);
			Assert.Contains("\r\nX-Count: 1\r\n", first);

			// Another cookie in front does not hide the session cookie, and a known session gets
			// no new Set-Cookie.
			var second = Send(Get("/", "theme=dark; " + cookie));
			Assert.Contains("\r\nX-Count: 2\r\n", second);
			Assert.DoesNotContain("Set-Cookie", second);

			// Without the cookie, or with an unknown key, a new session starts with its own key.
			foreach (var other in new[] { Send(Get("/")), Send(Get("/", "session=00")) })
			{
				Assert.Contains("\r\nX-Count: 1\r\n", other);
				// Each new session gets a key that differs from the first one.
				Assert.DoesNotContain(cookie + ";", other);
			}
		}
	}
}
