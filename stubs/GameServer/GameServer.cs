// Stand-in for the game's servers: routing by path, request parameters and the file-like answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;

namespace GameServerStandIn;

public class Req
{
	public HttpContext Ctx;
	public string Path;
	public Dictionary<string, string> P = new Dictionary<string, string>();
	public List<string> Multi(string key)
	{
		var q = Ctx.Request.Query[key];
		return q.Count > 0 ? q.ToList() : new List<string>();
	}
	public string S(string key, string def = "") { return P.TryGetValue(key, out string v) ? v : def; }
	public int I(string key, int def = 0) { return int.TryParse(S(key), out int v) ? v : def; }
}

public partial class GameServer
{
	private readonly string domain;
	private readonly string gvgPort;
	private readonly MasterDb master;
	private readonly PlayerState st;
	private readonly Dictionary<string, Func<Req, object>> routes = new Dictionary<string, Func<Req, object>>(StringComparer.OrdinalIgnoreCase);
	private static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	public GameServer(string domain, string gvgPort, bool newPlayer = false)
	{
		this.domain = domain;
		this.gvgPort = gvgPort;
		master = new MasterDb();
		st = new PlayerState(master, newPlayer);
		MapApi();
		routes["/checkServer"] = r => domain;
		routes["/gvg/balancer"] = r => new Dictionary<string, object> { ["GLOBAL_IP"] = "gvg." + domain, ["GLOBAL_PORT"] = gvgPort };
		routes["/tips/tips.txt"] = Tips;
		routes["/master/master.db"] = r => master.FileBytes;
	}

	public void Stop() { master.Delete(); }

	public static string Serialize(object o) { return JsonSerializer.Serialize(o, json); }

	public void Map(WebApplication app)
	{
		app.Map("/socket.io/{**rest}", SocketIo);
		app.Map("/{**path}", Dispatch);
	}

	private async Task Dispatch(HttpContext ctx)
	{
		var req = new Req { Ctx = ctx, Path = ctx.Request.Path.Value ?? "/" };
		Console.WriteLine(ctx.Request.Method + " " + req.Path);
		foreach (var q in ctx.Request.Query) { req.P[q.Key] = q.Value.ToString(); }
		await ReadBody(ctx, req.P);
		string path = req.Path.TrimEnd('/');
		if (path.Length == 0) { path = "/"; }
		object result;
		lock (st.Lock)
		{
			// The web view asks for a page (a browser's Accept); a path can be a page and an API route both.
			if (ctx.Request.Headers.Accept.ToString().Contains("text/html")) { result = Page(path, req); }
			else if (routes.TryGetValue(path, out var handler)) { result = handler(req); }
			else if (path.Contains("/update/BundlePackage/", StringComparison.OrdinalIgnoreCase)) { result = BundleFile(path); }
			else if (path.EndsWith(".png", StringComparison.OrdinalIgnoreCase) || path.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase)) { result = Png(path); }
			else { result = Page(path, req); }
		}
		switch (result)
		{
			case null:
				ctx.Response.StatusCode = 404;
				break;
			case byte[] bytes:
				ctx.Response.ContentType = path.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? "image/png" : "application/octet-stream";
				await ctx.Response.Body.WriteAsync(bytes);
				break;
			case string text:
				ctx.Response.ContentType = text.StartsWith("<") ? "text/html; charset=utf-8" : "text/plain; charset=utf-8";
				await ctx.Response.WriteAsync(text);
				break;
			default:
				ctx.Response.ContentType = "application/json; charset=utf-8";
				await ctx.Response.WriteAsync(Serialize(result));
				break;
		}
	}

	/// <summary>WWWForm bodies: url-encoded or multipart; both are read into the parameters.</summary>
	private static async Task ReadBody(HttpContext ctx, Dictionary<string, string> p)
	{
		var request = ctx.Request;
		if (request.ContentLength == 0 || HttpMethods.IsGet(request.Method)) { return; }
		if (request.HasFormContentType)
		{
			var form = await request.ReadFormAsync();
			foreach (var f in form) { p[f.Key] = f.Value.ToString(); }
			return;
		}
		using var reader = new StreamReader(request.Body, Encoding.UTF8);
		string body = await reader.ReadToEndAsync();
		if (body.Length == 0 || body.TrimStart().StartsWith("{")) { return; }
		foreach (var kv in QueryHelpers.ParseQuery(body)) { p[kv.Key] = kv.Value.ToString(); }
	}

	private static Dictionary<string, object> Ok(Dictionary<string, object> d = null)
	{
		d ??= new Dictionary<string, object>();
		d["status"] = 0;
		return d;
	}

	private static Dictionary<string, object> Fail(int code, string message)
	{
		return new Dictionary<string, object> { ["status"] = 1, ["error"] = code, ["error_message"] = message };
	}

	// ---- tips, images, asset bundle files (the web pages are in Pages.cs) ----

	private object Tips(Req r)
	{
		var tips = new Dictionary<string, object>();
		int n = 1;
		foreach (var m in master.Rows("m_mission_airspace").Concat(master.Rows("m_item").Take(3)))
		{
			tips[(n++).ToString()] = new Dictionary<string, object> { ["name"] = m["name"], ["description"] = m["description"] };
		}
		return tips;
	}


	private static readonly string[] Bundles = { "common_ui", "character_icon", "ship_model", "sound_bgm" };

	/// <summary>
	/// The download scene's version.txt, asset_bundle_hash_list.txt ("name,hash,version,size" lines), limitation.txt and
	/// BundleSize.txt; the bundle scene's BuildVersion.txt and BuildGroupInfo.txt ("version,path,size,time,hash" entries
	/// joined by ':'); any other name is a bundle.
	/// </summary>
	private object BundleFile(string path)
	{
		string name = path.Substring(path.LastIndexOf('/') + 1);
		long total = Bundles.Sum(b => (long)BundleBytes(b).Length);
		switch (name)
		{
			case "version.txt":
			case "BuildVersion.txt":
				return master.DataVersion;
			case "asset_bundle_hash_list.txt":
				return string.Concat(Bundles.Select(b => b + "," + Hex(b) + ",1," + BundleBytes(b).Length + "\n"));
			case "BuildGroupInfo.txt":
				return string.Join(":", Bundles.Select(b => master.DataVersion + "," + b + ".ab," + BundleBytes(b).Length + ",0," + Hex(b)));
			case "limitation.txt":
				return (total * 4).ToString();
			case "BundleSize.txt":
				return total.ToString();
		}
		return BundleBytes(System.IO.Path.GetFileNameWithoutExtension(name));
	}

	/// <summary>A bundle in the engine stand-in's format: a JSON object of asset name to text (the art itself is not here).</summary>
	private static byte[] BundleBytes(string name) { return Encoding.UTF8.GetBytes(Serialize(new Dictionary<string, object> { [name + "_manifest.txt"] = "bundle " + name })); }

	private static string Hex(string s)
	{
		uint h = 2166136261;
		foreach (char c in s) { h = (h ^ c) * 16777619; }
		return h.ToString("x8");
	}

	/// <summary>A small real PNG whose colour follows the path, for the image host.</summary>
	private static byte[] Png(string path)
	{
		uint h = 2166136261;
		foreach (char c in path) { h = (h ^ c) * 16777619; }
		const int size = 8;
		var raw = new MemoryStream();
		for (int y = 0; y < size; y++)
		{
			raw.WriteByte(0);
			for (int x = 0; x < size; x++) { raw.WriteByte((byte)h); raw.WriteByte((byte)(h >> 8)); raw.WriteByte((byte)(h >> 16)); }
		}
		var z = new MemoryStream();
		using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) { raw.Position = 0; raw.CopyTo(zs); }
		var png = new MemoryStream();
		png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
		var ihdr = new byte[13];
		ihdr[3] = size; ihdr[7] = size; ihdr[8] = 8; ihdr[9] = 2;
		Chunk(png, "IHDR", ihdr);
		Chunk(png, "IDAT", z.ToArray());
		Chunk(png, "IEND", Array.Empty<byte>());
		return png.ToArray();
	}

	private static void Chunk(Stream s, string type, byte[] data)
	{
		byte[] head = Encoding.ASCII.GetBytes(type);
		s.Write(BigEndian((uint)data.Length));
		s.Write(head);
		s.Write(data);
		uint crc = 0xffffffff;
		foreach (byte b in head.Concat(data))
		{
			crc ^= b;
			for (int k = 0; k < 8; k++) { crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xedb88320 : crc >> 1; }
		}
		s.Write(BigEndian(crc ^ 0xffffffff));
	}

	private static byte[] BigEndian(uint v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
}
