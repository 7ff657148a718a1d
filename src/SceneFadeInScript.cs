/*
 * Covers the screen with a black texture and fades it out after a level loads. OnGUI draws the
 * texture at full screen, holds it fully opaque for the first two seconds of the level, then
 * lowers alpha by fadeSpeed per second of frame time on each call. Once alpha drops below zero it
 * stops drawing. StartFade restarts the fade from opaque, and OnDestroy frees the generated
 * texture.
 */
using System;
using UnityEngine;

public class SceneFadeInScript : MonoBehaviour
{
    // this script fades to scene from another scene,
    // attach it to an always visible (and unique) game object, such as main camera
    private bool faded = false;
    private Texture2D blackTexture;
    private float alpha = 1f;
    private float fadeSpeed = 0.125f;

    void Start()
    {
    }
    
    void OnDestroy()
    {
        try
        {
            if (blackTexture != null)
                Destroy(blackTexture);
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    /// <summary>
    /// Starts the fade.
    /// </summary>
    public void StartFade() 
    {
        alpha = 1.0f;
        faded = false;
    }


    void OnGUI()
    {
        if (!faded)
        {
            if (blackTexture == null)
                blackTexture = UIUtils.TextureWithColor(Color.black);

            if (blackTexture != null)
            {
                // A strongly negative depth draws this overlay above GUI from scripts with a
                // higher depth.
                GUI.depth = -1000;
                
                // At 0.125 per second, alpha falls from 1 to 0 in about eight seconds of
                // accumulated frame time.
                if (Time.timeSinceLevelLoad > 2.0f)
                    alpha -= fadeSpeed * Time.deltaTime;
                
                if (alpha < 0)
                {
                    faded = true;
                    return;
                }
                Color c = GUI.color;
                c.a = alpha;
                GUI.color = c;
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), blackTexture);
            }
        }
    }
}
