// Stand-in for the game's server (not available here): listens on the loopback address only,
// reads the 100-byte header (token 50, operation 48, serialization type 2) and the request that
// follows it, and answers from what earlier requests stored, all in memory. Errors come back as
// HTTP 200 with a StatusCode header and the message as the body, as ApiClient reads them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using EvviTor;

namespace GameServer
{
	public partial class Server
	{
		readonly HttpListener listener = new HttpListener();
		readonly Dictionary<string, (Type Request, Func<object, object> Handle)> operations = new Dictionary<string, (Type, Func<object, object>)>();
		readonly Random random = new Random();
		long nextId = 1;

		/// <summary>The player of the request being handled.</summary>
		Player me;

		/// <summary>The address to give ApiClient.ServerUrl; only http://localhost stays plain HTTP there.</summary>
		public string Url { get; private set; }

		Server()
		{
			AddSessionOperations();
			AddCourseDesignOperations();
			AddCompetitionOperations();
			AddBreedingOperations();
			AddPlayerOperations();
			AddTeamOperations();
		}

		public static Server Start(int port)
		{
			var server = new Server();
			server.Url = "http://localhost:" + port + "/";
			server.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			server.listener.Prefixes.Add(server.Url);
			server.listener.Start();
			Task.Run(server.Listen);
			return server;
		}

		public void Stop()
		{
			listener.Close();
		}

		async Task Listen()
		{
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = await listener.GetContextAsync();
				} catch (Exception) {
					return;
				}
				_ = Task.Run(() => Answer(context));
			}
		}

		void Answer(HttpListenerContext context)
		{
			byte[] output;
			try {
				// The reachability probe is a plain GET; any answer will do.
				if (context.Request.HttpMethod != "POST") {
					output = Encoding.UTF8.GetBytes("OK");
				} else {
					var body = new MemoryStream();
					context.Request.InputStream.CopyTo(body);
					lock (this) {
						output = Process(context.Request.Headers, body.ToArray());
					}
				}
			} catch (UnauthorizedAccessException) {
				context.Response.AddHeader("StatusCode", "401");
				output = Encoding.UTF8.GetBytes("Login required.");
			} catch (Exception e) {
				context.Response.AddHeader("StatusCode", e is InvalidOperationException ? "400" : "500");
				output = Encoding.UTF8.GetBytes(e.Message);
			}
			try {
				context.Response.StatusCode = 200;
				context.Response.ContentLength64 = output.Length;
				context.Response.OutputStream.Write(output, 0, output.Length);
				context.Response.Close();
			} catch (Exception) {
			}
		}

		byte[] Process(System.Collections.Specialized.NameValueCollection headers, byte[] body)
		{
			if (headers["Key"] == "Login") {
				return Encoding.UTF8.GetBytes(NewLoginKey());
			}
			if (body.Length < ApiConstants.API_HEADER_LENGTH) {
				throw Fail("Bad request.");
			}
			string token = Encoding.UTF8.GetString(body, 0, ApiConstants.TOKEN_FIELD_LENGTH).Trim();
			string operation = Encoding.UTF8.GetString(body, ApiConstants.TOKEN_FIELD_LENGTH, ApiConstants.API_METHOD_NAME_LENGTH).Trim();
			int number;
			var serialization = int.TryParse(Encoding.UTF8.GetString(body, ApiConstants.TOKEN_FIELD_LENGTH + ApiConstants.API_METHOD_NAME_LENGTH, ApiConstants.API_SERIALIZATION_TYPE_LENGTH).Trim(), out number) ? (SerializationTypes)number : SerializationTypes.Xml;
			(Type Request, Func<object, object> Handle) op;
			if (!operations.TryGetValue(operation, out op)) {
				throw Fail("Unknown operation " + operation + ".");
			}
			object request = RequestXmlDeserializer.Deserialize(op.Request, body.Skip(ApiConstants.API_HEADER_LENGTH).ToArray(), serialization);
			if (operation == "Login") {
				CheckLoginPermission(headers["LoginPermissionRequest"]);
				me = null;
			} else {
				me = players.Values.FirstOrDefault(p => p.Token != null && p.Token == token);
				if (me == null) {
					throw new UnauthorizedAccessException();
				}
			}
			object response = op.Handle(request);
			if (response is byte[] raw) {
				return raw;
			}
			var stream = new MemoryStream();
			ResponseXmlSerializer.Serialize(response, stream, serialization);
			return stream.ToArray();
		}

		void On<TRequest>(string operation, Func<TRequest, object> handle)
		{
			operations[operation] = (typeof(TRequest), r => handle((TRequest)r));
		}

		static InvalidOperationException Fail(string message)
		{
			return new InvalidOperationException(message);
		}

		static TValue Stored<TKey, TValue>(Dictionary<TKey, TValue> map, TKey key, string what)
		{
			TValue value;
			if (key == null || !map.TryGetValue(key, out value)) {
				throw Fail("No such " + what + ".");
			}
			return value;
		}

		long NewId()
		{
			return nextId++;
		}

		static DateTime Now {
			get { return DateTime.UtcNow; }
		}

		/// <summary>Copies the public fields that both types have, e.g. from a class to its subclass.</summary>
		static T Copy<T>(object from) where T : new()
		{
			var to = new T();
			foreach (var field in typeof(T).GetFields()) {
				var source = from.GetType().GetField(field.Name);
				if (source != null && source.FieldType == field.FieldType) {
					field.SetValue(to, source.GetValue(from));
				}
			}
			return to;
		}

		/// <summary>Search by name, then one page; a filter without a page size gives every row.</summary>
		static T[] Page<T>(IEnumerable<T> items, ResultSetFilter filter, Func<T, string> name)
		{
			if (filter == null) {
				return items.ToArray();
			}
			if (!string.IsNullOrEmpty(filter.SearchString)) {
				items = items.Where(x => (name(x) ?? "").IndexOf(filter.SearchString, StringComparison.OrdinalIgnoreCase) >= 0);
			}
			if (filter.NumRowsPerPage > 0) {
				items = items.Skip((int)Math.Min(int.MaxValue, (long)Math.Max(0, filter.PageIndex) * filter.NumRowsPerPage)).Take(filter.NumRowsPerPage);
			}
			return items.ToArray();
		}
	}
}
