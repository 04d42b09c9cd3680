/*
 * Keeps three dictionaries keyed by GameSwfAnims (the animation GameObject, its MovieClipBehaviour
 * and its MovieClipAudio), which subclasses fill through AddSwf or CreateSwf. Init then hides
 * every registered object and rewinds its clip, once until Shutdown clears the dictionaries and
 * the flag. The public methods look up an entry by key to play, stop, move or query it, mostly
 * doing nothing or returning a fallback when the key is missing.
 */
using System.Collections.Generic;
using UnityEngine;

public class UniSwfManager : MonoBehaviour {

	// Implement this class in each scene tht will use UniSwf anims

	protected bool m_initialized;

	/// <summary>
	/// An object entry may have no matching clip or audio entry: m_movieClips gets a key only when
	/// the object has a MovieClipBehaviour, and m_movieClipsAudio only when it has both components.
	/// </summary>
	protected Dictionary<GameSwfAnims, GameObject> m_swfObjects = new Dictionary<GameSwfAnims, GameObject>();
	protected Dictionary<GameSwfAnims, MovieClipBehaviour> m_movieClips = new Dictionary<GameSwfAnims, MovieClipBehaviour>();
	protected Dictionary<GameSwfAnims, MovieClipAudio> m_movieClipsAudio = new Dictionary<GameSwfAnims, MovieClipAudio>();

	protected static bool m_created = false;
	
	public virtual void Shutdown() {
		CleanupSwfs();
		m_initialized = false;
	}
	
	/// <summary>
	/// Guarded by m_initialized, so calls after the first do nothing until Shutdown resets the
	/// flag; objects added after that first call are not hidden here.
	/// </summary>
	public void Init() {
		if (!m_initialized) {
			foreach (GameSwfAnims index in m_swfObjects.Keys) {
				m_swfObjects[index].SetActive(false);
				if (m_movieClips.ContainsKey(index) && (m_movieClips[index].movieClip != null)) { m_movieClips[index].movieClip.gotoAndStop(0); }
			}

			m_initialized = true;
		}
	}

	public GameObject GetSwfObject(GameSwfAnims index) {
		GameObject _swfObj = null;
		m_swfObjects.TryGetValue(index, out _swfObj);
		if (!_swfObj) { Debug.LogWarning("GetSwfObject could not find " + index.ToString()); }
		return _swfObj;
	}

	public MovieClipBehaviour GetMovieClip(GameSwfAnims index) {
		MovieClipBehaviour _mc = null;
		m_movieClips.TryGetValue(index, out _mc);
		if (!_mc) { Debug.LogWarning("GetMovieClip could not find " + index.ToString()); }
		return _mc;
	}

	public void SetSwfObjectActive(GameSwfAnims index, bool isActive) {
		GameObject _swfObj = null;
		m_swfObjects.TryGetValue(index, out _swfObj);
		if (_swfObj != null) {
			_swfObj.SetActive(isActive);
		} else {
			Debug.LogWarning("Failed to activate swfObject with index: " + index.ToString());
		}
	}

	public void SetSwfObjectAsUI(GameSwfAnims index, GameObject uiPanel, Vector3 localPos, Vector3 localScale) {
		GameObject _swfObj = null;
		m_swfObjects.TryGetValue(index, out _swfObj);
		if (_swfObj != null) {
			// Local position and scale are set after reparenting so they are relative to uiPanel;
			// only the root object's layer changes, not its children's.
			_swfObj.transform.parent = uiPanel.transform;
			_swfObj.gameObject.layer = LayerMask.NameToLayer("UI");
			_swfObj.transform.localPosition = localPos;
			_swfObj.transform.localScale = localScale;
		}
	}

	public void SetSwfPosition(GameSwfAnims index, Vector3 position) {
		GameObject _swfObj = null;
		m_swfObjects.TryGetValue(index, out _swfObj);
		if (_swfObj != null) {
			_swfObj.transform.localPosition = position;
		}
	}

	/// <summary>
	/// Returns the world position, unlike SetSwfPosition, which sets the local one; Vector3.zero if
	/// the key is missing.
	/// </summary>
	public Vector3 GetSwfPosition(GameSwfAnims index) {
		GameObject _swfObj = null;
		m_swfObjects.TryGetValue(index, out _swfObj);
		return (_swfObj != null) ? _swfObj.transform.position : Vector3.zero;
	}

	/******MOVIECLIP*******/
	public void PlayMovieClip(GameSwfAnims index, bool enableAudio) {
		PlayMovieClip(index, enableAudio, 0);
	}
	
	/// <summary>
	/// Audio is started even when the clip lookup fails, as long as the key has both an audio entry
	/// and an object entry.
	/// </summary>
	public void PlayMovieClip(GameSwfAnims index, bool enableAudio, int startFrameNumber) {
		MovieClipBehaviour _mc = null;
		m_movieClips.TryGetValue(index, out _mc);
		if ((_mc != null) && (_mc.movieClip != null)) {
			_mc.movieClip.gotoAndPlay(startFrameNumber);
		} else {
			Debug.LogWarning("Failed to play behaviour with index: " + index.ToString());
		}
		
		if (enableAudio) {
			MovieClipAudio _mcAudio = null;
			m_movieClipsAudio.TryGetValue(index, out _mcAudio);
			if ((_mcAudio != null) && (m_swfObjects.ContainsKey(index))) {
				_mcAudio.PickRandomClip(m_swfObjects[index]);
				_mcAudio.ActivateAudio();
			}
		}
	}
	
	public void StopMovieClip(GameSwfAnims index) {
		StopMovieClip(index, 0);
	}

	/// <summary>
	/// Stopping also turns off the entry's audio, and does so even when no clip is registered.
	/// </summary>
	public void StopMovieClip(GameSwfAnims index, int stopAtFrame) {
		MovieClipBehaviour _mc = null;
		m_movieClips.TryGetValue(index, out _mc);
		if ((_mc != null) && (_mc.movieClip != null)) {
			_mc.movieClip.gotoAndStop(stopAtFrame);
		}
		
		MovieClipAudio _mcAudio = null;
		m_movieClipsAudio.TryGetValue(index, out _mcAudio);
		if (_mcAudio != null){
			_mcAudio.DeactivateAudio();
		}
	}
	
	/// <summary>
	/// True while either the animation or its audio is playing, so a finished clip with audio still
	/// sounding counts as playing.
	/// </summary>
	public bool IsMovieClipPlaying(GameSwfAnims index) {
		bool _mcPlaying = false;
		bool _audioPlaying = false;
		
		if (index == GameSwfAnims.NONE) { return false; }
		
		MovieClipBehaviour _mc = null;
		m_movieClips.TryGetValue(index, out _mc);
		if ((_mc != null) && (_mc.movieClip != null)) {
			_mcPlaying = _mc.movieClip.isPlaying;
		}
		
		MovieClipAudio _mcAudio = null;
		m_movieClipsAudio.TryGetValue(index, out _mcAudio);
		if (_mcAudio != null) {
			_audioPlaying = _mcAudio.IsPlaying();
		}
		
		return _mcPlaying || _audioPlaying;
	}
	
	public void SetSwfAudioVolume(bool enableVolume) {
		foreach (MovieClipAudio _mcAudio in m_movieClipsAudio.Values) {
			if (_mcAudio) {
				_mcAudio.SetAudioSourceVolume(enableVolume);
			}
		}
	}
	
	/// <summary>
	/// Returns -1 when no clip is registered for the key, which callers can tell apart from frame
	/// 0.
	/// </summary>
	public int GetCurrentFrame(GameSwfAnims swfAnimIndex) {
		MovieClipBehaviour _mc = null;
		m_movieClips.TryGetValue(swfAnimIndex, out _mc);
		if ((_mc != null) && (_mc.movieClip != null)) {
			return _mc.movieClip.currentFrame;
		}
		
		return -1;
	}
	
	public int GetLastFrame(GameSwfAnims swfAnimIndex) {
		MovieClipBehaviour _mc = null;
		m_movieClips.TryGetValue(swfAnimIndex, out _mc);
		if ((_mc != null) && (_mc.movieClip != null)) {
			return _mc.movieClip.getTotalFrames();
		}
		
		return -1;
	}
	
	/// <summary>
	/// Only the dictionaries are cleared; the GameObjects themselves are left in the scene.
	/// </summary>
	protected void CleanupSwfs() {
        // removes any entries inside
        m_movieClips.Clear();
		m_movieClipsAudio.Clear();
		m_swfObjects.Clear();
	}
	
	/// <summary>
	/// The copy is parented under this manager, so it moves and is destroyed with it.
	/// </summary>
	protected void CreateSwf(GameSwfAnims key, GameObject prefab) {
		GameObject swfObject = Instantiate(prefab) as GameObject;
		if (swfObject) {
			swfObject.transform.parent = this.transform;
			AddSwf(key, swfObject);
		}
	}
	
	/// <summary>
	/// A null object is ignored. Reusing a key destroys the GameObject previously stored under it,
	/// while different keys may map to the same object, which then serves all of them.
	/// </summary>
	protected void AddSwf(GameSwfAnims key, GameObject swfObject) {
		if (swfObject) {
			if (!m_swfObjects.ContainsKey(key)) {
				m_swfObjects.Add(key, swfObject);
			} else {
				Destroy(m_swfObjects[key]);
				m_swfObjects[key] = swfObject;
			}
			
			MovieClipBehaviour _mc = swfObject.GetComponent<MovieClipBehaviour>();
			if (_mc) {
				if (!m_movieClips.ContainsKey(key)) {
					m_movieClips.Add(key, _mc);
				} else {
					m_movieClips[key] = _mc;
				}
				
				MovieClipAudio _mcAudio = swfObject.GetComponent<MovieClipAudio>();
				if (_mcAudio) {
					if (!m_movieClipsAudio.ContainsKey(key)) {
						m_movieClipsAudio.Add(key, _mcAudio);
					} else {
						m_movieClipsAudio[key] = _mcAudio;
					}
					
					_mcAudio.InitAudio(swfObject, _mc);
				}
			}
		}
	}
}
