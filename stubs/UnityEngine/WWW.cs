// Stand-in for the Unity engine: WWW downloads file:// and http:// addresses off the main
// thread (http:// through WebClient); AssetBundle.Load gives blank placeholders.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		private volatile bool done;
		private volatile bool disposed;
		private byte[] data;
		private string err;
		public readonly string url;

		public WWW(string url)
		{
			this.url = url;
			Thread t = new Thread(Fetch);
			t.IsBackground = true;
			t.Start();
		}

		private void Fetch()
		{
			try
			{
				if (url.StartsWith("file://")) data = File.ReadAllBytes(url.Substring(7));
				else using (WebClient wc = new WebClient()) data = wc.DownloadData(url);
			}
			catch (Exception e)
			{
				err = e.Message;
			}
			done = true;
		}

		public bool isDone { get { return done && !disposed; } }
		public string error { get { return isDone ? err : null; } }
		public byte[] bytes { get { return isDone && data != null ? data : new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

		/// A blank texture for downloaded image bytes; null without them.
		public Texture2D texture
		{
			get
			{
				if (bytes.Length == 0) return null;
				Texture2D t = new Texture2D(256, 256, TextureFormat.RGB24, false);
				t.name = url;
				return t;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }

		public AudioClip GetAudioClip(bool threeD)
		{
			AudioClip c = new AudioClip();
			c.name = url;
			return c;
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (bytes.Length == 0) return null;
				AssetBundle b = new AssetBundle();
				b.name = url;
				return b;
			}
		}

		/// Abandons the download: it never completes.
		public void Dispose() { disposed = true; }
	}

	public class AssetBundle : Object
	{
		public Object Load(string name, Type type) { return Resources.Placeholder(name, type); }
	}
}
