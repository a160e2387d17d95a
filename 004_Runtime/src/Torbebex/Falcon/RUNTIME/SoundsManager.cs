/*
 * Static sound registry. GameObjects carrying a SoundsManagerFolder register under their id, and a
 * sound is a child Transform, found by name under one of those objects, whose AudioSource is
 * played, stopped or queried. Init looks up GAME/BRUITAGES, gives it a SoundsManagerFolder with
 * the reserved id, marks the manager initialized, then checks every eSound. Before Init, each call
 * that goes through IsReady logs an error and does nothing or returns null or false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Torbebex.Falcon.RUNTIME
{
    public class SoundsManager
	{
		/// <summary>
		/// ToString() turns each member name into the child object name to look up, so renaming a
		/// member means renaming its object. CheckAllSoundSystem and StopAllSoundSystem walk every
		/// member.
		/// </summary>
		public enum eSound
		{
			TakeObject_2D,             
			Jump_2D,
			JumpImpossible_2D,
			InitCircle_2D,
			OpenDoor,                  
			CloseDoor,
			Background,                
			FootStep_2D,
			AlarmeGenerale_2D,
			ArretUrgence_2D, 
			AlarmeSelective,
			AlarmeReport,
			ClicButton_2D,
			Chutte_2D,                 
			AscenseurOpen,
			AscenseurClose,
			BarreDeLit_2D,
			OpenPorteCF_2D,            
			ClosePorteCF,
			OpenPorte,                 
			ClosePorte,
			OpenFenetre,               
			CloseFenetre,
			Feu_2D,
			Error1_2D,                 
			Error2_2D,
			Telephone_Decrocher,
			Telephone_Racrocher,
			Crash_2D,
			Applause_2D,
			OpenPlacard,
			ClosePlacard,
			Clochette_2D,
		};

		static private Dictionary<string, GameObject> mFolders = new Dictionary<string, GameObject>();
		static private bool mInitialized = false;

		private const string SoundsSystemFolderId = "SoundsManagerSoundsSystem";
		
		static public void Init()
		{
			// The null-conditional chain leaves mRoot null when GAME or its BRUITAGES child is
			// missing. Initialization still completes, and the check then reports each sound as
			// missing.
			mRoot=GameObject.Find("GAME")?.transform.Find("BRUITAGES")?.gameObject;
			if (mRoot != null)
			{
				var folder = mRoot.GetComponent<SoundsManagerFolder>();
				if (folder == null)
				{
                    folder = mRoot.AddComponent<SoundsManagerFolder>();
                    folder.id = SoundsSystemFolderId;
					// Registers right away instead of waiting for the component's Start, so the
					// check below already sees this folder; the later Register call from Start
					// does nothing.
					folder.Register();
				}
				else if (folder.id != SoundsSystemFolderId)
				{
					Debug.LogError("SoundsManager: SoundsManagerFolder.Id de l'objet GAME/BRUITAGES doit absolument etre :" + SoundsSystemFolderId + "\nIl a été renommé.");
                    folder.id = SoundsSystemFolderId;
				}
			}
			mInitialized = true;
			CheckAllSoundSystem();
		}
		
		static public bool IsInitialised()
		{
			return mInitialized;
		}

		static public void RegisterFolder(SoundsManagerFolder folder)
		{
			if (folder == null)
				return;

			// A duplicate id is refused while the earlier object is alive. An entry whose object
			// was destroyed compares equal to null under Unity's overloaded operator, so the new
			// folder takes it over.
			if (mFolders.ContainsKey(folder.id))
			{
				if (mFolders[folder.id] != null) // can be null if was deleted without being unregistred
				{
				    Debug.LogError("SoundsManager: Tentative d'ajouter un SoundsManagerFolder.Id deja existant : " + folder.id);
				    return;
				}
				mFolders[folder.id] = folder.gameObject;
				return;	
			}
			
			mFolders.Add(folder.id, folder.gameObject);
		}
		
		static public void UnRegisterFolder(SoundsManagerFolder folder)
		{
			if (folder == null)
				return;
			
			if (mFolders.ContainsKey(folder.id))
			{
				mFolders.Remove(folder.id);
			}
		}

		static public void CheckAllSoundSystem()
		{
			if (IsReady() == false)
				return;

			foreach(eSound val in Enum.GetValues(typeof(eSound)))
			{
				Transform trans = GetAudioTransform(val);
				
				if (trans == null)
				{
					Debug.LogError("L'objet GAME/BRUITAGES/" + val.ToString() + "  doit exister ! Il n'a pas été trouvé.");
				}
				else
				{
					AudioSource source = trans?.GetComponent<AudioSource>();
					if (source == null)
					{
						Debug.LogError("L'objet GAME/BRUITAGES/" + val.ToString() + "  doit contenir un AudioSource.");
					}
					else if (source.clip == null)
					{
						Debug.LogError("L'objet GAME/BRUITAGES/" + val.ToString() + "  dispose d'un AudioSource mais dont le clip n'est pas spécifié.");
					}
				}
			}
		}

		static private GameObject mRoot = null;
		static public int frameValue = 0;

		static public bool IsReady()
		{
			// Logs on every call while uninitialized, so each public entry point reports its own
			// attempt.
			if (mInitialized == false)
			{
				Debug.LogError("SoundsManager not Initialized");
				return false;
			}
			
			return true;
		}

		static private Transform GetAudioTransform(eSound s)
		{
			return GetAudioTransform(s.ToString());
		}
		
		static private Transform GetAudioTransform(string s)
		{
			if (IsReady() == false)
				return null;
			
			// Folders are searched in dictionary enumeration order, and the first child with a
			// matching name wins, so a name under two folders resolves to only one of them.
			foreach (var folder in mFolders)
			{
				var t = folder.Value?.transform.Find(s);
				if (t != null)  
					return t;	
			}
			
			Debug.LogWarning("L'objet "+s+"  doit exister dans un GameObject déclaré avec SoundsManagerFolder");
			return null;
		}
		
		static public AudioSource GetAudioSource(eSound s)
		{
			if (IsReady() == false)
				return null;
			
			AudioSource AS = GetAudioTransform(s)?.GetComponent<AudioSource>();
			if (AS == null)
			{
				Debug.LogWarning("L'objet GAME/BRUITAGES/"+s.ToString()+"  doit exister et contenir un AudioSource");
				return null;
			}
			
			return AS;
		}
		
		static public AudioSource GetAudioSource(string s)
		{
			if (IsReady() == false)
				return null;
			
			AudioSource AS = GetAudioTransform(s)?.GetComponent<AudioSource>();
			if (AS == null)
			{
				Debug.LogWarning("L'objet "+s+"  doit exister dans un folder déclaré avec SoundsManagerFolder et contenir un AudioSource");
				return null;
			}
			
			return AS;
		}
		
		static public void Play(eSound s, Action<string> onEnd = null)
		{
			Play(s.ToString(), onEnd);
		}

		static public void Play(string s, Action<string> onEnd=null)
		{
			if (IsReady() == false)
				return;
			
			// When the source or its clip is missing, onEnd still runs at once, so callers waiting
			// on it are not left waiting. Before Init, neither the sound nor the callback happens.
			if (GetAudioSource(s) == null)
			{
				onEnd?.Invoke(s);
				return;
			}
			
			if (GetAudioSource(s).clip == null)
			{
				onEnd?.Invoke(s);
				return;
			}
			
			GetAudioSource(s)?.Play();
			
			if (onEnd != null)
			{
				// The callback is scheduled clip.length seconds after Play through
				// AsynchronousTaskManager, and nothing here cancels it if the sound is stopped
				// earlier.
				AsynchronousTaskManager.ExecuteInSomeSeconds(GetAudioSource(s).clip.length, (d) =>
					{
						onEnd(s);
					});
			}
		}
		
		static public void Play(eSound s, Vector3 pos, Action<string> onEnd = null)
		{
			Play(s.ToString(),pos,onEnd);
		}

		static public void Play(string s, Vector3 pos, Action<string> onEnd=null)
		{
			if (IsReady() == false)
				return;

			if (GetAudioSource(s) == null)
			{
				onEnd?.Invoke(s);
				return;
			}

			if (GetAudioSource(s).clip == null)
			{
				onEnd?.Invoke(s);
				return;
			}

			// The sound's whole object is moved, so later plays without a position also start from
			// pos.
			GetAudioTransform(s).position = pos;
			GetAudioSource(s)?.Play();

			if (onEnd != null)
			{
				AsynchronousTaskManager.ExecuteInSomeSeconds(GetAudioSource(s).clip.length, (d) =>
				{
					onEnd(s);
				});
			}
		}
		
		static public bool IsPLaying(eSound s)
		{
			return IsPLaying(s.ToString());
		}
		
	    static public bool IsPLaying(string s)
		{
			if (IsReady() == false)
				return false;
			
			if (GetAudioSource(s)!=null)
				return (GetAudioSource(s).isPlaying);

			return false;
		}
		
		static public void SetVolume(eSound s, float vol)
	    {
			SetVolume(s.ToString(), vol);
	    }
		
		static public void SetVolume(string s, float vol)
	    {
			if (IsReady() == false)
				return;
			
			if (GetAudioSource(s)!=null)
	            GetAudioSource(s).volume=vol;
	    }
		
		static public void Stop(eSound s)
		{
			Stop(s.ToString());
		}
		
		static public void Stop(string s)
		{
			if (IsReady() == false)
				return;
			
			GetAudioSource(s)?.Stop();
		}

		static public void StopAllSoundSystem()
		{
			// Stops only the sounds named in eSound; other children of registered folders keep
			// playing.
			foreach (var sound in Enum.GetValues(typeof(eSound)))
			{
				Stop((eSound) sound);
			}
		}
		
		static public void StopAllSound()
		{
			// Stops the AudioSources under each registered folder whatever their names, as
			// returned by GetComponentsInChildren. Unlike the other calls, it does not check
			// IsReady.
			foreach (var folder in mFolders)
			{
				var allAudios=folder.Value.GetComponentsInChildren<AudioSource>();
				foreach (var a in allAudios)
				{
					a.Stop();
				}
			}
		}
	}
}
