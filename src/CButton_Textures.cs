using System;
using UnityEngine;

[ System.Serializable ]
public class CButton_Textures
{
    public Texture normal;
    public Texture hover;
    public Texture armed;

    /// <summary>
    /// Maps a state to its texture. Any other state value returns null.
    /// </summary>
    public Texture this[TEXTURE_STATE state]
    {
        get
        {
            switch (state)
            {
                case TEXTURE_STATE.normal: return normal;
                case TEXTURE_STATE.hover: return hover;
                case TEXTURE_STATE.armed: return armed;
            }
            return null;
        }
    }
}
