/*
 * Describes one downloadable content item: its store fields, its cached or web download, and a
 * key/value parameter table read from a params.txt file. webDownload runs as a Unity coroutine. It
 * reads the file from a local cache when one exists and from the web otherwise, then passes a
 * status code to textureHandler (handler 1) or objHandler (handler 2). objHandler fetches the
 * parameter lines. loadGameObject then pulls the named prefabs and assets out of the asset bundle
 * in download. The getParam* readers parse paramLines into paramsHT on first use, and that first
 * parse also fixes the land flags and model type once.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using com.evnero.loaders.ac3d;
using System;

public class GameItem
{
	// download
	public WWW download = null;


	// cleaned up
	public String productIdentifier;
	public String productLocation;
	public String title;
	public String description;
	public String formattedPrice;
	public float localContent;
	/// <summary>
	/// Set by objHandler and loadGameObject to Context.GS_* values, or to 7 once the params file
	/// has been read.
	/// </summary>
	public float state;
	public float loadMethod;
	/// <summary>
	/// Set by textureHandler: 1 when a texture is in place, 3 when it is not, Context.IMG_NEW after
	/// a failed cache read.
	/// </summary>
	public float showState;
	public float showStateSave;
	public float landBoatFlag;
	public float landHeliFlag;
	public float landPlaneFlag;
	public float landCarFlag;
	public float orderState;
	public float objState;
	public float obj1State;
	public int level;
	public bool levelCompleted;
	public SectorObject curSector;
	public int curInd;
	public Texture texture;
	public string text;
	public int type;
	public int mType;
	public int lType;

	public int landObjectInd;
	public string path = string.Empty;
	public string appDataPath = string.Empty;

	// for bundle
	public AssetBundle modelBundle;
	public AC3DModel model;
	public AC3DModel fmodel;
	public AC3DModel colbody;
	public string[] paramLines;

	public GameObject gobj = null;
	public GameObject gobj1 = null;
	public Material skyMat = null;
	public Cubemap cubeMap = null;

	public GameObject intObjBase;
	public GameObject intObjAir;
	public GameObject intObjWater;
    public string modelDirName = string.Empty;

    public int modelType = -1;


	// params
    public Hashtable paramsHT = new Hashtable();
	/// <summary>
	/// Stays false until the first loadParams call, which is what makes getParamNum and
	/// getParamVect parse lazily.
	/// </summary>
	private bool paramsLoaded;
	
	/// <summary>
	/// Sentinel that getParamNum returns for a missing key or an unparsable value; vErr is the same
	/// sentinel in all three components.
	/// </summary>
	public static float P_ERR = -99999;
	public static Vector3 vErr = new Vector3(P_ERR, P_ERR, P_ERR);
	
	// flags
	float flagsTaken = 0;
	
	/// <summary>
	/// Linear search that returns the first item whose productIdentifier matches id exactly
	/// (ordinal Equals), or null for a null array or no match.
	/// </summary>
	public static GameItem getItemById(GameItem []items, String id)
	{
		if(items == null)
		{
			return null;
		}
		
		for(int t=0; t<items.Length; t++)
		{
			if(items[t].productIdentifier.Equals(id))
			{
				return items[t];
			}
		}
		return null;
	}
	// *****************************************************
	
	public void getLandFlags()
	{
		if(flagsTaken == 1)
		{
			return;
		}
		// Marked before any reads, so a later reload of the parameters does not recompute these
		// fields.
		flagsTaken = 1;
		
		// a flag the file leaves out (P_ERR) counts as 0
		landCarFlag = Mathf.Max(getParamNum("landCarFlag"), 0);
		landBoatFlag = Mathf.Max(getParamNum("landBoatFlag"), 0);
		landPlaneFlag = Mathf.Max(getParamNum("landPlaneFlag"), 0);
		landHeliFlag = Mathf.Max(getParamNum("landHeliFlag"), 0);
		
		// An item that sets no land flag at all, or sets all of them to 0, is allowed on every
		// kind of land.
		if( (landBoatFlag == 0) && (landPlaneFlag == 0) && (landHeliFlag == 0) && (landCarFlag == 0))
		{
			landBoatFlag = 1;
			landPlaneFlag = 1;
			landHeliFlag = 1;
			landCarFlag = 1;
		}
		// Both fields read the same "conentType" key; mType may then be replaced by the modelType
		// rule below.
		mType = (int)getParamNum("conentType", 0);
		lType = (int)getParamNum("conentType", 0);
		landObjectInd = (int)getParamNum("landObjectInd", 0);
		// A missing modelType key yields P_ERR, so modelType becomes -99999 and none of the three
		// branches below applies; with "modelType 0" it is a heli and loadMethod becomes 2.
		modelType = (int)getParamNum("modelType", 0);
		
		if(modelType == 1)
		{
			mType = Context.M_PLANE;
		}
		if(modelType == 0)
		{
			mType = Context.M_HELI;
		}
        if (modelType >= 0)
        {
            loadMethod = 2;
        }
	}
	
	// *****************************************************
	public void loadParams()
	{
		// Set before parsing: getLandFlags at the end calls getParamNum, which would otherwise
		// call loadParams again and recurse.
		paramsLoaded = true;
		  
		// Each call rebuilds the table from scratch from the current paramLines; with no lines the
		// table stays empty.
		paramsHT = new Hashtable();
        if (paramLines == null)
        {
			return;
		}

        for (int k = 0; k < paramLines.Length; k++)
        {
			try
            {
				String line = paramLines[k].Trim();
				if (line.Length == 0)
                {
                    continue;
                }

				// A line starting with "//" is skipped whole; a later "//" cuts off a trailing
				// comment, so "gravity 9.8 // note" keeps "gravity 9.8".
				int ind = line.IndexOf("//");
                if (ind == 0)
                {
                    continue;
                }
				
				if(ind > 0)
				{
					line = line.Substring(0, ind);
				}
				
				char []cseps = {' '};
				// Splits only on spaces, so the first token is the key and the rest are its
				// values: "pos 1 2 3" gives key "pos" and values 1, 2, 3.
				String []tokens = line.Split(cseps, StringSplitOptions.RemoveEmptyEntries);
				if(tokens == null)
                {
                    continue;
                }
				
				if(tokens.Length < 2)
                {
                    continue;
                }
				
				String []values = new String[tokens.Length-1];
                for (int j = 0; j < values.Length; j++)
                {
					values[j] = tokens[j+1];
				}
				
				// Hashtable.Add throws on a repeated key and the catch below swallows it, so the
				// first line for a key wins.
				paramsHT.Add(tokens[0], values);
			}
			catch(Exception)
			{
			}
		}

        // Runs on every load, but the flagsTaken guard makes only the first run take effect.
        getLandFlags();
	}
	// **************************************************
    public float getParamNum(String key)
    {
		return getParamNum(key, 0);
	}
	
	/// <summary>
	/// Returns the value at position ind, parsed as a float; an index past the end is clamped to
	/// the last value, so for "speed 1 2" index 5 gives 2.
	/// </summary>
	public float getParamNum(String key, int ind)
	{

        if (paramsLoaded == false)
        {
			loadParams();
		}
  		
		if(key == null)
        {
            return P_ERR;
        }

        String[] sl = (String[])paramsHT[key];
        if (sl == null)
        {
            return P_ERR;
        }

        if (sl.Length == 0)
        {
            return P_ERR;
        }

        if (ind >= sl.Length)
        {
            ind = sl.Length - 1;
        }
		
		float val = 0;
		try
        {
			// Invariant culture, so "1.5" parses the same on every device locale; text that does
			// not parse gives P_ERR.
			val = float.Parse(sl[ind], System.Globalization.CultureInfo.InvariantCulture);
		}
        catch (Exception)
        {
            val = P_ERR;
        }
		return val;
	}
	
	/// <summary>
	/// Reads values as triples: index i maps to positions 3i, 3i+1 and 3i+2. For "pos 1 2 3 4 5 6",
	/// index 1 gives (4,5,6), and any larger index is clamped to that last triple.
	/// </summary>
	public Vector3 getParamVect(String key, int ind)
	{
        if (paramsLoaded == false)
        {
			loadParams();
		}

        if (key == null)
        {
            return vErr;
        }

		String[] sl = (String[])paramsHT[key];
		if(sl == null)
        {
            return vErr;
        }
        
        if(sl.Length == 0)
        {
            return vErr;
        }

        if (ind >= sl.Length/3)
        {
            ind = sl.Length/3 - 1;
        }
		
		float x, y, z;
		try
        {
			x = float.Parse(sl[ind * 3], System.Globalization.CultureInfo.InvariantCulture);
			y = float.Parse(sl[ind * 3 + 1], System.Globalization.CultureInfo.InvariantCulture);
			z = float.Parse(sl[ind * 3 + 2], System.Globalization.CultureInfo.InvariantCulture);
		}
        catch (Exception)
        {
            return vErr;
        }
			
	    Vector3 v = new Vector3(x, y, z);		
		return v;
	}
	
	public String getParamVal(String key)
    {
		return getParamVal(key, 0);
	}
	
	/// <summary>
	/// Unlike the numeric readers, this one does not trigger loadParams; it only sees paramsHT as
	/// already filled, and returns null when nothing matches.
	/// </summary>
	public String getParamVal(String key, int ind)
	{
		if(key == null)
        {
            return null;
        }

		String[] sl = (String[])paramsHT[key];
		if(sl == null)
        {
            return null;
        }
        
        if(sl.Length == 0)
        {
            return null;
        }

        if (ind >= sl.Length)
        {
            ind = sl.Length - 1;
        }
					
		return sl[ind];
		
	}
	
	// *********************************************************
    private void textureHandler(WWW download, float dflag, String fileName)
    {
        if (dflag == 0)
        {
			try
            {
				// Set to 3 before loading and to 1 after it, so an exception in between leaves the
				// item marked as not loaded.
				showState = 3;
				// LoadImageIntoTexture replaces this texture's size and contents with the
				// downloaded image, so 256x256 is only a starting size.
				Texture2D tt = new Texture2D(256, 256, TextureFormat.RGB24, false);
				download.LoadImageIntoTexture(tt);
				this.texture = tt;
				showState = 1;
				
				if(texture == null)
                {
                    showState = 3;
                    if (Context.debugFlag)
                    {
                        Debug.Log("******* texture not fully downloaded for  " + productIdentifier);
                    }
                }

			}
			catch(Exception)
			{
			}
		}
        else if (dflag == 1)
        {
			showState = Context.IMG_NEW;
		}
        else if (dflag == 2)
        {
			showState = 3;
		}
        else if (dflag == 3)
        {
			try
            {
				
				showState = 3;
				texture = download.texture;
				showState = 1;
				
				if(texture == null)
                {
                    showState = 3;
                    if (Context.debugFlag)
                    {
                        Debug.Log("******* texture not fully downloaded for  " + productIdentifier);
                    }
                }
                else
                {
                    // Only web reads are written to the cache; a texture that came from the cache
                    // is not saved again.
                    saveToCache(fileName, download);
                }
			}
			catch(Exception)
			{
			}
        }
        else
        {
            showState = 3;
        }
	}
	
	// *********************************************************
    private void objHandler(WWW download, float dflag, String fileName)
    {
		if(Context.debugFlag)Debug.Log("V4 objHandler: start: dflag="+dflag+" state="+state+" flieName="+fileName);
		
		if(dflag == 1)
		{
			state = Context.GS_WAITING;
		}
		else if(dflag == 2)
		{
			state = Context.GS_FAILED;
			if(Context.debugFlag)Debug.Log("objHandler: download is NULL ");
		}
		else
		{
			try{ 
				Context context = Context.getContext();
				paramLines = context.getFile(context.webAddress, context.appID, productIdentifier, productLocation, "params.txt"); 
				state = 7;
				if(Context.debugFlag)Debug.Log("objHandler: download read for "+productIdentifier+" state= "+state +" dflag="+dflag);
				
				// As with textures, only a fresh web download is cached.
				if(dflag == 3)
					saveToCache(fileName, download);
				
			} catch {
				if(Context.debugFlag)Debug.Log("***objHandler: bundle exeption for "+productIdentifier);
			}
		}
	}
	
	// *********************************************************
	public void loadGameObject()
	{
		Context context = Context.getContext();
		
		modelBundle = download.assetBundle;
		
		// used on pause, handle mutiple items correctly
		context.bundleList.Add(modelBundle);
		
		// The main prefab is renamed and has its audio unmuted, while the crashed variant below
		// has its audio muted.
		gobj = (GameObject)modelBundle.Load("Prefab", typeof(GameObject));
        if (gobj != null)
        {
            // old loader uses object to load, must set object name "ModelObject"
            gobj.name = "ModelObject";
        }

        if (gobj != null && gobj.gameObject.audio != null)
        {
            gobj.gameObject.audio.mute = false;
        }

        // Reparses paramLines, which objHandler should have filled by now. Land flags and
        // modelType keep the values from the first parse, even if that parse saw an empty table.
        loadParams();

		gobj1 = (GameObject)modelBundle.Load("PrefabCrashed", typeof(GameObject));
        if (gobj1 != null && gobj1.gameObject.audio != null)
        {
            gobj1.gameObject.audio.mute = true;
        }

		if(gobj1 != null)if(Context.debugFlag)Debug.Log("objHandler: crashed Object loaded ");
		if(gobj1 == null)if(Context.debugFlag)Debug.Log("objHandler: crashed Object NOT loaded - is NULL");
		
		// Each of these optional assets is left null when the bundle has no entry of that name and
		// type.
		cubeMap = (Cubemap)modelBundle.Load("CubeMap", typeof(Cubemap));
		
		intObjBase = (GameObject)modelBundle.Load("ObjectsBase", typeof(GameObject));
		intObjAir = (GameObject)modelBundle.Load("ObjectsAir", typeof(GameObject));
		intObjWater = (GameObject)modelBundle.Load("ObjectsWater", typeof(GameObject));
        skyMat = (Material)modelBundle.Load("SkyMat", typeof(Material));

        state = Context.GS_READY;
		if(Context.debugFlag)Debug.Log("objHandler: download activated for "+productIdentifier+" state= "+state);
	}

	// *********************************************************

    public IEnumerator webDownload(String url, String appID, String name, float handler)
    {

        download = null;

        float dflag = 0;
        // Cache file path: appID "a", product "p" and name "icon.png" give persistentDataPath +
        // "/a.p.icon.png".
        string fileName = Application.persistentDataPath + "/" + appID + "." + productIdentifier + "." + name;

        Context context = Context.getContext();
        // With deleteCache set, the cached copy is removed first, so the branch below always goes
        // to the web.
        if (context.deleteCache)
        {
            File.Delete(fileName);
        }

        url = url + "/" + productLocation + "/" + name;

        if (File.Exists(fileName))
        {
            if (Context.debugFlag) Debug.Log("download: ************ File Read: " + productIdentifier + " fname=" + fileName);
            download = new WWW("file://" + fileName);
            // dStarted counts reads still in flight across all items; it is raised before the
            // yield and lowered after it.
            context.dStarted++;
            yield return download;
            context.dStarted--;
            if (download.error != null)
            {
                if (Context.debugFlag) Debug.Log("getWWW: read file error " + download.error);
                // An unreadable cache file is deleted, so the next call falls through to a web
                // read.
                File.Delete(fileName);
                dflag = 1;
            }
            else
            {
                if (Context.debugFlag) Debug.Log("getWWW: file read with no errors ");
                dflag = 0;
            }
        }
        else
        {
            if (Context.debugFlag) Debug.Log("download: ######### Internet read: " + productIdentifier + " URL=" + url);
            download = new WWW(url);
            context.dStarted++;
            yield return download;
            context.dStarted--;
            if (download.error != null)
            {
                if (Context.debugFlag) Debug.Log("download: download error=" + download.error + " id=" + productIdentifier);
                dflag = 2;
            }
            else
            {
                if (Context.debugFlag) Debug.Log("download: COMPLETED OK " + productIdentifier + " download bytes: " + download.bytes.Length);
                dflag = 3;
            }



        }


        if (handler == 1)
        {
            textureHandler(download, dflag, fileName);
        }
        if (handler == 2)
        {
            objHandler(download, dflag, fileName);
        }

    }


    /// <summary>
    /// Writes the downloaded bytes to the cache path. FileMode.CreateNew throws if the file already
    /// exists, so an existing cache file is never overwritten.
    /// </summary>
    private void saveToCache(String fileName, WWW download)
    {
        FileStream outStream = null;
        try
        {
            outStream = new FileStream(fileName, FileMode.CreateNew);
            outStream.Write(download.bytes, 0, download.bytes.Length);
            outStream.Close();
        }
        catch
        {
            // a partly written cache file would be read as the item next time
            if (outStream != null)
            {
                outStream.Close();
                File.Delete(fileName);
            }
        }
    }

	/// <summary>
	/// Renames and mutes the main prefab; gitem is this, so the null check always passes, and gobj
	/// must already be loaded.
	/// </summary>
	public void initObj()
	{
		GameItem gitem = this;
		if(gitem != null)
		{
			gitem.gobj.name = "ModelObject";
			gitem.gobj.gameObject.audio.mute = true;
		}
	}

}
