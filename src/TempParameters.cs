using System.Collections.Generic;
using UnityEngine;
using EvviTor;

/**
 * Temporary parameters used as the user goes through a sequence of screens to build a game
 */
public class TempParameters
{   
    public Texture2D LoadedTexture;
    public string LoadedTextureName;
    public List<PlayerInfo> SelectedPlayers;
    public string SelectedEmoticonPictureEmbedId;

    public TempParameters()
    {
    }

    public override string ToString()
    {
        // Only the texture and its name are shown. The players and the embed id are left out.
        return string.Format ("[TempParameters loadedTexture={0} loadedTextureName={1}]", LoadedTexture, LoadedTextureName);
    }
}
