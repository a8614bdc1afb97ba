/*
 * Wraps one AudioSource for a single clip and steps it through load states: -1 failed, 0 waiting,
 * 1 loading from file, 2 clip assigned, 3 clip ready, 4 configured. init chooses by mode: 2 looks
 * up an existing child named audio plus the index, 0 creates a child and leaves loading to
 * loadSound's file request, and 1 creates a child and loads the clip from Resources at once.
 * isReady advances one state per call, so callers poll it each frame, and playSource starts
 * playback once readiness is reached.
 */
using UnityEngine;

public class SoundResource  {

	
	AudioSource asr;
	WWW www;
	int playType;
	bool ready=false;
	int ind;
	GameObject go;
	float mode=0;
	
	string fileName=string.Empty;
	string error=string.Empty;

	string soundObjName=string.Empty;

	/// <summary>
	/// Stays 0 until the first Play, so a source is never restarted.
	/// </summary>
	float playState=0;
	int loadState=-1;
			
	public SoundResource ()
	{
	}
	

	public void init(float mode,string fName,int pType,GameObject g,int i) {
		this.mode=mode;
		
		ind=i;	
		fileName=fName;
		playType=pType;
		go=g;

		soundObjName="audio"+ind;

		GameObject soundEC=null;
		//------- player ise bileşen üzerindedir
		if(mode==2) {
			Transform soundEngine=go.transform.FindChild(soundObjName);

			if(soundEngine!=null) {
				
				asr=soundEngine.gameObject.GetComponent<AudioSource>();
				ready=false;
				loadState=2;
			} else {
				ready=false;
				loadState=0;
			}
		}
			//------- editor ise obj yaratmak lazimdir
			
		if(mode==0) {
			soundEC=new GameObject();
			soundEC.name=soundObjName;
			soundEC.transform.parent=go.transform;
			asr=soundEC.AddComponent<AudioSource>();
			loadState=0;
			ready=false;
		}
		if(mode==1) {
			soundEC=new GameObject();
			soundEC.name=soundObjName;
			soundEC.transform.parent=go.transform;
			asr=soundEC.AddComponent<AudioSource>();
			
			
			//------------ assets resources
			asr.audio.clip=(AudioClip)Resources.Load(fName.Substring(0,fName.Length-4));
			asr.audio.mute=true;

			asr.playOnAwake=false;
			
			if(asr.audio.clip!=null) {
				Debug.Log("=================SoundResource: Init: LOADED!!");
			}
	
			if(asr.audio.clip==null) {
				Debug.Log("=================SoundResource: Init: CLIP IS NULL");
			}
			
			loadState=3;
			ready=true;
		}
		
		
	}
	
	public void muteSound(bool m) {
		if(asr!=null && asr.audio!=null) {
			asr.audio.mute=m;
		}

	}
	
	public void loadSound() {
		// Only mode 0 reads from disk; the other modes already have a clip or never get one.
		if(mode!=0) {
			return;
		}
		if(ready) {
			return;
		}
		
		www=new WWW("file://"+fileName);
		loadState=1;
	}
	
	public void loadSoundResource() {
		
	}


	
	public void setPitchAndGain(float p,float g) {


		if(asr==null) {
			return;
		}
		if(asr.audio==null) {
			return;
		}
		
		asr.audio.volume=g;
		asr.audio.pitch=p;
		
	}




	
	public bool isReady() {
		
		if(loadState==1) {
			
			if(www==null) {
				return false;
			}
			
			if(www.isDone) {
				error=www.error;
				
				// On error the resource reports ready so it does not hold up the others, but state
				// -1 stops playSource from ever playing it.
				if(!string.IsNullOrEmpty(www.error)) {
					ready=true;
					loadState=-1;
				} else {
					asr.audio.clip=www.GetAudioClip(true);
					asr.dopplerLevel=2.0f;
					asr.panLevel=1.0f;
					// Priority equals the index, so lower-index clips win when voices run short.
					asr.priority=ind;
					
					
					asr.rolloffMode=AudioRolloffMode.Linear;
					
					
					loadState=2;
				} 
			}
		} else if(loadState==2) {
			// Waits until the clip can play; ready stays false meanwhile.
			if(asr.audio.clip.isReadyToPlay) {
				loadState=3;
			}
			ready=false;
		} else if(loadState==3) {
			if(playType==1) {
				asr.audio.loop=true;
			} else {
				asr.audio.loop=false;
			}
			loadState=4;
			ready=true;
		} else if(loadState==0) {
			ready=false;
		}


		return ready;
		
		
	}
	
	public void playSource() {
		
		if(!ready) {
			return;
		}
		if(loadState<0) {
			return;
		}

		if(playState==0) {
			asr.audio.volume=1;
			asr.Play();
			playState=1;
		} 
		
	}
}
