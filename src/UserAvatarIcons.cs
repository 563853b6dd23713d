/*
 * Holds the avatar icons set in the inspector and exposes them through a static Inst that is set
 * in Awake, so the last instance to wake wins. Icons can be listed all together or split by
 * IsChild, and looked up by ID with Default as the fallback.
 */
using System.Collections.Generic;
using UnityEngine;

public class UserAvatarIcons : MonoBehaviour 
{
    public static UserAvatarIcons Inst { get; private set; }
    
	[SerializeField] private Icon[] icons;
    [SerializeField] private Icon Default;

    public IEnumerable<Icon> AllIcons
    {
        get
        {
            foreach (var icon in icons)
            {
                yield return icon;
            }
        }
    }

    public IEnumerable<Icon> ChildIcons
    {
        get
        {
            foreach (var icon in icons)
            {
                if (icon.IsChild)
                    yield return icon;
            }
        }
    }

    public IEnumerable<Icon> AdultIcons
    {
        get
        {
            foreach (var icon in icons)
            {
                if (!icon.IsChild)
                    yield return icon;
            }
        }
    }

    void Awake ()
    {
        Inst = this;
    }

	public Icon Find(string spriteId)
    {
        var icon = System.Array.Find(icons, e => e.ID.Equals(spriteId));
        // Array.Find returns a default Icon, whose ID is null, when nothing matches, so an unknown
        // spriteId yields Default.
        if (icon.ID == null) icon = this.Default;
        return icon;
	}

    [System.Serializable]
    public struct Icon
    {
        public string ID;
        public bool IsChild;
        public Texture2D Big;
        public Texture2D Small;
    }

}
