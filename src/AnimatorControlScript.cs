/*
 * Drives a Unity Animator from the mouse and keyboard each frame and shows the key bindings on
 * screen. Start sets every zero-weight layer to full weight and builds an AnimatorStatus. Update
 * refreshes that status first, so its list of running commands reflects the current frame. Mouse
 * buttons write continuous float parameters, and a single key press picks at most one command and
 * one speed per frame. The integer "Command" parameter is set back to None once the last sent
 * command is seen running, or once three seconds pass without a key press.
 */
using UnityEngine;
using System;

public class AnimatorControlScript : MonoBehaviour
{
    private Animator animator;
    
    private AnimatorStatus animatorStatus;
    
    private AnimatorCommand lastCommand;
    /// <summary>
    /// Starts at creation time, so the three-second timeout in Update counts from here until the
    /// first key press.
    /// </summary>
    private DateTime lastCommandTime = DateTime.Now;    
    
    private void Start () 
    {
        animator = GetComponent<Animator>();
        animatorStatus = new AnimatorStatus(animator);
        
        // Only layers whose weight is exactly 0 are raised to 1, so AnimatorStatus can read layers
        // 1 to 3. Layers with any nonzero weight keep it.
        for(int i = 0; i < animator.layerCount; i++) {
            if (animator.GetLayerWeight(i) == 0) {
                animator.SetLayerWeight(i, 1);
            }
        }
        animator.speed = 1;
    }
    
    private void Update ()
    {	
        animatorStatus.Update();

        if (Input.GetMouseButton(1))
        {
            // Speed maps mouse height from 0 to Screen.height onto 0 to 50. For example, y = 540
            // on a 1080-pixel screen gives Speed 25.
            animator.SetFloat("Speed", (float)Input.mousePosition.y * 50 / Screen.height);

            // Direction maps x from -90 at the left edge to +90 at the right. Screen.width / 2 is
            // integer division, so on an odd width the centre is rounded down.
            animator.SetFloat("Direction", (float)(Input.mousePosition.x - Screen.width / 2) * 180 / Screen.width);
        }
        if (Input.GetMouseButton(2))
        {
            // Screen.height / 10 is integer division. On a 1000-pixel screen, y = 0 gives -0.1 and
            // y = 1000 gives (2200 - 100) / 1000 = 2.1.
            animator.SetFloat("HeadVerticalPosition", ((float)Input.mousePosition.y * 2.2f - Screen.height / 10) / Screen.height);
        }

        // A key press restarts the three-second window. On frames with no new key, Command goes
        // back to None if the window has lapsed or the state machine already shows lastCommand in
        // progress. Either way, a command chosen further down this frame is still sent.
        if (Input.anyKeyDown)
        {
            lastCommandTime = DateTime.Now;
        }
        else
        {
            if (lastCommandTime.AddSeconds(3) < DateTime.Now || animatorStatus.commandsInProgress.Contains(lastCommand))
            {
                animator.SetInteger("Command", (int) AnimatorCommand.None);
            }
        }
        
        // A newSpeed of -1 means Speed is left untouched, since only values of 0 or more are
        // written. Because the key checks form an else-if chain, when several keys go down in one
        // frame only the first in this order is handled.
        AnimatorCommand command = AnimatorCommand.None;
        float newSpeed = -1;
        
        if (Input.GetKeyDown(KeyCode.J))
        {
            command = AnimatorCommand.Jump;
            if (animator.GetFloat("Speed") < 10)
            {
                // Jump raises Speed to at least 10 and leaves a higher speed as it is.
                newSpeed = 10;
            }
        }
        else if (Input.GetKeyDown(KeyCode.K))
        {
            command = AnimatorCommand.Kick;
        }
        else if (Input.GetKeyDown(KeyCode.R))
        {
            command = AnimatorCommand.Rear;
            newSpeed = 0;
        }
        else if (Input.GetKeyDown(KeyCode.Z))
        {
            command = AnimatorCommand.Graze;
        }
        else if (Input.GetKeyDown(KeyCode.O))
        {
            command = AnimatorCommand.Roll;
            newSpeed = 0;
        }
        else if (Input.GetKeyDown(KeyCode.B))
        {
            command = AnimatorCommand.TurnBack;
            newSpeed = 0;
        }
        else if (Input.GetKeyDown(KeyCode.L))
        {
            command = AnimatorCommand.Look;
        }
        else if (Input.GetKeyDown(KeyCode.D))
        {
            command = AnimatorCommand.Dig;
        }
        else if (Input.GetKeyDown(KeyCode.H))
        {
            command = AnimatorCommand.ShowsTeeth;
        }
        else if (Input.GetKeyDown(KeyCode.S))
        {
            command = AnimatorCommand.Smile;
        }
		else if (Input.GetKeyDown(KeyCode.A))
        {
            command = AnimatorCommand.Tail;
        }
		else if (Input.GetKeyDown(KeyCode.E))
        {
        }
        else if (Input.GetKeyDown(KeyCode.I))
        {
            newSpeed = 0;
        }
        else if (Input.GetKeyDown(KeyCode.W))
        {
            newSpeed = 3;
        }
        else if (Input.GetKeyDown(KeyCode.T))
        {
            newSpeed = 10;
        }
        else if (Input.GetKeyDown(KeyCode.G))
        {
            newSpeed = 16;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            // Number keys write BlendParameter directly and bypass the command and speed
            // variables.
            animator.SetFloat("BlendParameter", 0);           
        }
        else if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            animator.SetFloat("BlendParameter", 1);           
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            animator.SetFloat("BlendParameter", 2);           
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            animator.SetFloat("BlendParameter", 3);           
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            animator.SetFloat("BlendParameter", 4);           
        }
        else if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            animator.SetFloat("BlendParameter", 5);           
        }
        else if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            animator.SetFloat("BlendParameter", 6);           
        }
        else if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            animator.SetFloat("BlendParameter", 7);           
        }
        
        if (newSpeed >= 0)
        {
            animator.SetFloat("Speed", newSpeed);
        }
        
        if (command != AnimatorCommand.None)
        {
            animator.SetInteger("Command", (int)command);
            // lastCommand changes only when a command is sent, so the reset check above keeps
            // comparing against it after "Command" has been cleared.
            lastCommand = command;
        }
    }
    
    void OnGUI()
    {
        string text = "(J)ump, (K)ick, (R)ear, Gra(z)e, R(o)ll, Go(B)ack, (L)ook, (D)ig, ShowsTeet(h), (S)mile, T(a)il, (e)atIk \n";
        text += "(I)dle, (W)alk, (T)rot, (G)allop \n";
        text += "BlendParameter (0)(1)(2)(3)(4)(5)(6)(7)(8)(9)\n";
        text += "Right Mouse Button position X = Direction, Y = Speed";
        // The help text is drawn in a 600 by 80 pixel rectangle, 40 pixels from the left and 80
        // pixels above the bottom edge.
        GUI.Label(new Rect(40, Screen.height - 80, 600, 80), text);
    }
}
