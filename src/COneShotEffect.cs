/*
 * Destroys its own GameObject as soon as its Animation stops playing.
 */
using UnityEngine;

class COneShotEffect : MonoBehaviour 
{
	void Awake() 
    {
	}
	
	void Start() 
    {
	}

	void Update() 
    {
        if ( !animation.isPlaying )
        {
            DestroyImmediate( gameObject );
        }
	}
}
