// Test helper: the content server stand-in copied to a temporary folder, served through file://
// or through HTTP on this machine; an HTTP server can hold back the objects' downloads.
using System;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;

public abstract class Store : Scene
{
	protected readonly string server;
	private HttpListener http;
	protected volatile bool holdObjects;

	protected Context ctx { get { return Context.getContext(); } }

	protected Store()
	{
		server = Path.Combine(data, "server");
		Copy(Path.Combine(Application.dataPath, "../stubs/ContentServer"), server);
		Environment.SetEnvironmentVariable("RCSIM_CONTENT_URL", "file://" + server);
	}

	/// Serves the server folder over HTTP; returns its address.
	protected string Serve()
	{
		int port = 20000 + new System.Random().Next(20000);
		http = new HttpListener();
		http.Prefixes.Add("http://127.0.0.1:" + port + "/");
		http.Start();
		new Thread(() =>
		{
			while (http.IsListening)
			{
				HttpListenerContext c;
				try { c = http.GetContext(); } catch (Exception) { return; }
				string file = Path.Combine(server, c.Request.Url.AbsolutePath.TrimStart('/'));
				if (holdObjects && file.EndsWith(".unity3d")) continue;
				if (File.Exists(file))
				{
					byte[] b = File.ReadAllBytes(file);
					c.Response.OutputStream.Write(b, 0, b.Length);
				}
				else c.Response.StatusCode = 404;
				c.Response.Close();
			}
		}) { IsBackground = true }.Start();
		string url = "http://127.0.0.1:" + port;
		Environment.SetEnvironmentVariable("RCSIM_CONTENT_URL", url);
		return url;
	}

	/// Runs frames, giving background work real time, until the condition holds.
	protected void Until(Func<bool> condition)
	{
		for (int i = 0; i < 300 && !condition(); i++)
		{
			Run("frames 1");
			Thread.Sleep(10);
		}
	}

	/// The catalog opened from the main menu's button, with every picture arrived.
	protected string Catalog(string button)
	{
		Run("load menu", "click " + button);
		Until(() => Array.TrueForAll(ctx.modelItems, g => g.showState == 1) && Array.TrueForAll(ctx.landItems, g => g.showState == 1));
		return Run("screen");
	}

	public override void Dispose()
	{
		Environment.SetEnvironmentVariable("RCSIM_CONTENT_URL", null);
		Billing.paid = false;
		if (http != null) http.Close();
		base.Dispose();
	}
}
