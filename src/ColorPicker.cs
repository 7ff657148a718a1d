/*
 * Shows a texture as a repeat button and, while it is held, returns through the out parameter the
 * texture pixel under the mouse.
 */
using UnityEngine;

public class ColorPicker {

	public static bool PickColor(Rect rect, Texture2D colorsTexture, out Color color)
	{
		var skin = ScriptableObject.CreateInstance<GUISkin>();
		skin.button.normal.background = colorsTexture;
		
		var style = new GUIStyle(skin.button);
		Object.DestroyImmediate(skin);
		
		if (GUI.RepeatButton(rect, string.Empty, style)) {
			
			var xy = Event.current.mousePosition;
			int mouseX = System.Convert.ToInt32( (xy.x - rect.x) * colorsTexture.width / (1f*rect.width) );
			// GUI y grows downward while texture rows count up from the bottom, so the offset is
			// flipped before it is scaled to texture pixels.
			int mouseY = System.Convert.ToInt32( (rect.height - (xy.y - rect.y)) * colorsTexture.height / (1f*rect.height) );
			
			color = colorsTexture.GetPixel(mouseX, mouseY);
			return true;
		}
		
		color = Color.white;
		return false;
	}
	
}
