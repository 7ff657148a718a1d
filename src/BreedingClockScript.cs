/*
 * Points a clock's hour and minute hands at the system time every frame. While a touch hits this
 * object (checked with the string "Clock"), the shown time runs ahead and the minute hand is
 * hidden; ClockTouched reports that frame's result.
 */
using System;
using UnityEngine;

public class BreedingClockScript : MonoBehaviour 
{

  public Transform hourArrow;
  public Transform minuteArrow;
  private float clockTouchedAddedMinutes = 0;
  private bool _clockTouched;

  // Use this for initialization
  void Start () 
  {
  
  }
  
  // Update is called once per frame
  void Update () 
  {
    bool clockTouched = false;
    if ( ScreenUtils.GetTouchesCount() > 0 )
    {
      if ( this.gameObject == 
                ScreenUtils.GetGameObjectAtScreenPoint( 
                        Camera.main, ScreenUtils.GetCurrentTouchPosition(), "Clock" ) )
      {
        clockTouched = true;
        // Holding for 0.5 s adds 1000 minutes.
        clockTouchedAddedMinutes += 2000 * Time.deltaTime;
        minuteArrow.GetComponent<Renderer>().enabled = false;
      }
    }
    else
    {
      // Reset only with no touches, so touching elsewhere keeps the offset.
      clockTouchedAddedMinutes = 0;
      minuteArrow.GetComponent<Renderer>().enabled = true;
    }
    
    _clockTouched = clockTouched;

    DateTime clockTime = clockTouched ? DateTime.Now.AddMinutes( clockTouchedAddedMinutes ) : DateTime.Now;
    float hours = clockTime.Hour;
    float minutes = clockTime.Minute;
    // Fractional hours, e.g. 15:30 gives 15.5, drawn as 465 degrees, the same as 105.
    hours += minutes / 60;
    minutes += clockTime.Second / 60f;

    hourArrow.localRotation = Quaternion.Euler( 360 * hours / 12, 0, 0 );
    minuteArrow.localRotation = Quaternion.Euler( 360 * minutes / 60, 0, 0 );
  }

  public bool ClockTouched
  {
    get { return _clockTouched; }
  }

}
