/*
 * Downloads and loads a model as a ThreadedJob. OnStart sets the target folder to the persistent
 * data path and creates the loader, ThreadFunction does the work chosen by mode, and OnFinish asks
 * the shared Context to load downloaded models. Mode 0 downloads the zip only if it is absent and
 * then unzips it, mode 1 streams, unzips and parses body.ac, and mode 2 only parses. mode, url and
 * zipFileName must be set before Start.
 */
using UnityEngine;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

using com.evnero.loaders.ac3d;

public class Job : ThreadedJob
{
	public ModelLoader ml;
	public float mode;
	private AC3DModel model;
	private Context ctx;

	private string path=string.Empty;
	private string url=string.Empty;
	public string zipFileName=string.Empty;
	public string dirFileName=string.Empty;
	public string modelFileName="body.ac";
	public string modelPath="A10 Warthog/data/";
	public string logData=string.Empty;

	protected override void OnStart ()
	{
		Debug.Log("On Start: Job Started");
		path=Application.persistentDataPath+"/";
		ml=new ModelLoader();
	}

	public void setURL(string u)
	{
		url=u;
	}

	public void setZipName(string z)
	{
		zipFileName=z;
	}

	protected override void ThreadFunction ()
	{
		// MODE = 0 ------------------------------
		if (mode == 0) // Just Download and Unzip 
		{
			if (!File.Exists(path+ zipFileName))
			{
				ml.readWebFile(url+"/"+zipFileName,path+zipFileName);
			}

			dirFileName=ml.Unzip(path,path+zipFileName);

			// dirFileName is the directory of the first kept zip entry, so productId.txt is
			// written into that folder.
			File.WriteAllText(path+dirFileName+"/productId.txt",dirFileName);
			return;
		}
		//---------------------------------------

		// MODE = 1 ------------------------------
		if (mode == 1) 
		{
			ml.DownloadAndUnzip(url+"/"+zipFileName, path);

			model=ml.parseAC3D(path+modelPath, "body.ac");

			return;
		}
		//---------------------------------------

		//--------------------------------------------------
		// MODE:
		//  2 - Load & Parse AC3D (from persistent)
		//--------------------------------------------------

		// MODE = 2 ------------------------------
		if (mode == 2) 
		{
			model=ml.parseAC3D(path+modelPath, "body.ac");
			return;
		}
		//---------------------------------------
	}

	protected override void OnFinish()
	{
		Debug.Log("On Finish: Job Finished");
		ctx=Context.getContext();
		ctx.loadDownloadedModels();
	}

	// on main thread
	protected override void OnAbort()
	{
		Debug.Log("On Abort: Job Aborted");
	}
}
