using UnityEngine;

// Attach this script to a game object with a GUIText component. It calculates the fps.
public class FramesPerSecond : MonoBehaviour {
	
	private float accum = 0.0F; // FPS accumulated over the interval
	private float frames = 0.0F; // Frames drawn over the interval
	private float timeleft; // Left time for current interval

    private float updateInterval = 0.5f;
	
	void  Start (){
		if( !GetComponent<GUIText>()) {
			print ("FramesPerSecond needs a GUIText component!");
			enabled = false;
			return;
		}
		GetComponent<GUIText>().text = string.Empty;
		timeleft = updateInterval;
		GetComponent<GUIText>().material.color = Color.green;
	}
	
	void  Update (){
		timeleft -= Time.deltaTime; 
		// Dividing timeScale by deltaTime gives each frame's speed; the interval average is shown
		// every 0.5 s. For example, 30 frames at 0.0166 s give about 60.2.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
		
		if( timeleft <= 0.0 ) {
			GetComponent<GUIText>().text = string.Empty +  (accum/frames).ToString("f1");
			timeleft = updateInterval;
			accum = 0.0F;
			frames = 0.0f;                    
		}
	}
	
}
