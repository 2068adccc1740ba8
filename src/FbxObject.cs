/*
 * Wraps one instantiated model prefab loaded from fbx/c plus a four-digit number. It gathers every
 * renderer material in the hierarchy for tinting and starts the object inactive. It plays clips
 * named Take 001, Take 002 and so on, blending or queuing depending on the wrap mode of the clip
 * last started.
 */
using UnityEngine;
using System.Collections.Generic;

public class FbxObject{
	public Transform        m_obj;
	public Material[]       m_materials;
	private WrapMode        m_mode;
	private float           m_defScale = 1f;

	public float            m_blend_time = 0.3f;

	public FbxObject(int no){
		List<Material> llist =new List<Material>();

		m_obj = ( Object.Instantiate(Resources.Load("fbx/c" + no.ToString("D4"))) as GameObject).transform;
    

		MaterialScan(llist, m_obj);
		m_materials = llist.ToArray();
		m_obj.gameObject.SetActiveRecursively(false);
		// Remembers the default clip's wrap mode, which PlayAnimation uses to choose between
		// crossfading and queuing.
		if(m_obj.animation != null && m_obj.animation.clip != null){
			m_mode = m_obj.animation.clip.wrapMode;
		}
    

	}
	
	/// <summary>
	/// Depth-first walk adding the materials of each renderer in the subtree.
	/// </summary>
	public void MaterialScan(List<Material> list, Transform node){
		if(node.renderer != null && node.renderer.materials != null){
			foreach(Material m in node.renderer.materials){
				list.Add(m);
			}
		}

		foreach(Transform child in node){
			MaterialScan(list, child);
		}
	}

	public void SetScale(Vector3 scale){
		m_obj.localScale = scale * m_defScale;
	}
	public void SetPosition(Vector3 pos){m_obj.position = pos;}
	public void SetRotation(Vector3 euler){m_obj.rotation = Quaternion.Euler(euler);}
    public void SetVisible(bool bVisible){m_obj.gameObject.SetActiveRecursively(bVisible);}
    public void SetColor(Color color){
    	foreach(Material m in m_materials){
    		m.color = color;
    	}
    }

    /// <summary>
    /// seqNo 0 plays Take 001. A looping clip is crossfaded away over m_blend_time; a non-looping
    /// one is allowed to finish and the new clip is queued after it.
    /// </summary>
    public void PlayAnimation(int seqNo){
   
    	string name = "Take " + (1 + seqNo).ToString("D3");
    	if(m_obj.animation.isPlaying){
    		if(m_mode == WrapMode.Loop){
    			m_obj.animation.CrossFade(name, m_blend_time);
    		}else{
	    		m_obj.animation.PlayQueued(name);
	    	}
    	}else{
    		m_obj.animation.Play(name);
    	}

    	// Records the new clip's wrap mode for the next call.
    	m_mode = m_obj.animation[name].wrapMode;
    }

    public bool IsEndAnimation(){
    	return !( m_obj.animation.isPlaying );
    }

    public void Release(){
		Object.Destroy(m_obj.gameObject);
		m_obj = null;
    }
}
