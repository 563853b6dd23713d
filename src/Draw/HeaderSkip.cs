/*
 * Holds a queue of button names that Header replays through its click handler, and stays alive
 * across scene loads.
 */
namespace Draw
{
	using UnityEngine;
    using System.Collections.Generic;

    public class HeaderSkip : MonoBehaviour {

	    // Use this for initialization
	    void Start () {
            DontDestroyOnLoad(gameObject);
	    }
    	
        public List<string> buttonsToPress = new List<string>();
    }
}
