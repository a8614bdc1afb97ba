/*
 * Downloads, unzips and parses AC3D models while timing each step. Each operation appends the time
 * since the previous step to a log string, which getLogData returns and clears. Both unzip paths
 * stream entries from a ZipInputStream, skip entries that resolve outside the target folder,
 * create the needed folders and return the directory of the first kept entry.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net;
using ICSharpCode.SharpZipLib.Zip;
using com.evnero.loaders.ac3d;


public class ModelLoader 
{
	private long totalStart;
	private long stepStart;
	private string lData=string.Empty;

	public ModelLoader() 
	{
		lData=string.Empty;
		startTimer();
	}

	public void startTimer()
	{
		totalStart=DateTime.Now.Ticks;
		stepStart=totalStart;
	}

	/// <summary>
	/// DateTime ticks are 100 ns, so dividing by 10,000,000 gives seconds; reading restarts the
	/// step clock, so each call measures the time since the previous call.
	/// </summary>
	public float getDeltaTime()
	{
		float t=(DateTime.Now.Ticks-stepStart)/10000000f;
		stepStart=DateTime.Now.Ticks;
		return t;
	}

	/// <summary>
	/// Also restarts both clocks.
	/// </summary>
	public float getTotalTime()
	{
		float t=(DateTime.Now.Ticks-totalStart)/10000000f;
		startTimer();
		return t;
	}

	private void logData(string data)
	{
		lData=lData+" "+data;
	}

	public string getLogData()
	{
		string ss=lData;
		lData=string.Empty;
		return ss;
	}

	public AC3DModel parseAC3D(string path, string acFileName)
	{
		AC3DModel model=null;

		AC3DLoader loader=new AC3DLoader();

		// These loader settings are static, so they are set again before every load.
		AC3DLoader.assetFlag=false;
		AC3DLoader.startPath=path;

		model=loader.load(path+acFileName);

		logData("parseAC3D="+getDeltaTime());

		return model;
	}

	/// <summary>
	/// Resolves both paths and compares by prefix; the added trailing separator stops base
	/// "/data/x/" from matching "/data/xy/file". Base "/p/" with entry "../a.txt" resolves to
	/// "/a.txt", which is skipped.
	/// </summary>
	private static bool isInsideFolder(string basePath, string entryName)
	{
		string baseFull=Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
		if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
		{
			baseFull+=Path.DirectorySeparatorChar;
		}
		string target=Path.GetFullPath(basePath+entryName);
		return target.StartsWith(baseFull, StringComparison.Ordinal);
	}

	public void loadModel(AC3DModel model)
	{
		model.createGameObject();
		logData("loadMdl="+getDeltaTime());
	}

	public string DownloadAndUnzip(string url, string path)
	{
		string folderName=null;

		try
		{
			using (WebClient wc=new WebClient())
			using (ZipInputStream zipIn = new ZipInputStream(wc.OpenRead(url)))
			{
				ZipEntry zipEntry;

				while ((zipEntry=zipIn.GetNextEntry())!=null)
				{
					if (!isInsideFolder(path, zipEntry.Name))
					{
						continue;
					}

					string directoryName = Path.GetDirectoryName(zipEntry.Name);
					string fileName = Path.GetFileName(zipEntry.Name);

					// If the first kept entry is a bare file, its directory, and so the returned
					// folder, is an empty string.
					if (folderName==null)
					{
						folderName=directoryName;
					}

					if (directoryName.Length > 0 && !File.Exists(path+directoryName))
					{
						Directory.CreateDirectory(path+directoryName);
					}
				
					if (fileName != String.Empty)
					{
						String destinationFileName = path+zipEntry.Name;
						using (FileStream streamWriter = File.Create(destinationFileName))
						{
							int size = 2048*8;
							byte[] data = new byte[2048*8];

							while (true)
							{
								// Read returns only the current entry's bytes and 0 at its end, so
								// each file receives exactly its own data.
								size = zipIn.Read(data, 0, data.Length);
								if (size > 0)
								{
									streamWriter.Write(data,0,size);
								}
								else
								{
									break;
								}
							}
						}
					}
				}
			}
		}
		catch (Exception)
		{
			throw;
		}
		logData("DwnUnz="+getDeltaTime());
		return folderName;
	}

	public string Unzip(string path,string zipFileName)
	{
		string folderName=null;
		using (ZipInputStream zipIn = new ZipInputStream(File.OpenRead(zipFileName))) 
		{
			ZipEntry zipEntry;
			while ((zipEntry=zipIn.GetNextEntry())!=null)
			{
				if (!isInsideFolder(path, zipEntry.Name))
				{
					continue;
				}

				string directoryName = Path.GetDirectoryName(zipEntry.Name);
				string fileName = Path.GetFileName(zipEntry.Name);

				if (folderName==null)
				{
					folderName=directoryName;
				}

				if (directoryName.Length > 0 && !File.Exists(path+directoryName)) 
				{
					Directory.CreateDirectory(path+directoryName);
				}
			
				if (fileName != String.Empty)
				{
					string destinationFileName = path+zipEntry.Name;
					using (FileStream streamWriter = File.Create(destinationFileName))
					{
						int size = 16384;

						byte[] data = new byte[16384];

						while (true)
						{
							size = zipIn.Read(data, 0, data.Length);
							if (size > 0)
							{
								streamWriter.Write(data,0,size);
							}
							else
							{
								break;
							}
						}
					}
				}
			}
		}
		logData("Unz="+getDeltaTime());
		return folderName;
	}

	/// <summary>
	/// Copies the URL stream to the file in 16 KB chunks; on failure the exception is logged and
	/// rethrown, so Job's mode 0 stops before unzipping.
	/// </summary>
	public void readWebFile(string url, string destinationFileName)
	{
		try
		{
			using (WebClient wc=new WebClient())
			using (Stream inputStream = wc.OpenRead(url))
			{
				using (FileStream fileStream = new FileStream(destinationFileName, FileMode.Create, FileAccess.Write))
				{
					byte[] buffer=new byte[16384];
					int count=0;
					while (0 < (count=inputStream.Read(buffer, 0, buffer.Length)))
					{
						fileStream.Write(buffer,0,count);
					}
				}
			}
		}
		catch (Exception e)
		{
			Debug.Log("readWebFile Exception "+e.Message);
			File.Delete(destinationFileName);	// no truncated file for the next import to take
			throw;
		}
		logData("Dwn="+getDeltaTime());

	}
}
