/*
 * Lets the player stretch an animal along three axes with sliders and applies each change to the
 * model at once. Start applies the pedigree's stored scale, turns the model and points the camera
 * at it. OnGUI then edits the pedigree's customScaleX, Y and Z and calls Resize when one differs
 * from lastScale by more than delta. Touches paint nothing here, and Save stores only the
 * pedigree.
 */
using UnityEngine;
using System;

public class AnimalScaler : AnimalCustomizationBase 
{
	#region Constructor, properties and private fields

    /// <summary>
    /// Returning false hides the base class's brush and fill controls.
    /// </summary>
    protected override bool PaintControlsVisible { get { return false; } }

    /// <summary>
    /// Differences from lastScale not above delta are ignored; lastScale holds the values the model
    /// was last resized to.
    /// </summary>
    private const float delta = 0.001f;
    private Vector3 lastScale;
	#endregion

	#region Scaler: generic methods overloading

	void Start()
    {
        base.Start();
        AnimalFactory.ScaleAnimalGameObject(paintedGameObject, pedigree);
        // lastScale starts from the object's local scale after the initial scaling, and the model
        // is turned 220 degrees about the vertical axis.
        this.lastScale = paintedGameObject.transform.localScale;
        paintedGameObject.transform.rotation = Quaternion.Euler(0f, 220f, 0f);
        var zoom = Camera.main.GetComponent<ZoomAndPanScene>();
        // The camera gets a yMinLimit of 0 and is centered on the model.
        zoom.yMinLimit = 0;
        zoom.setTargetImmediately(paintedGameObject.transform);
    }

    void OnGUI()
    {
        try
        {
            base.OnGUI();

            var GUIScale = UIUtils.GUIScale;

            var labelWidth = 72f * GUIScale;
            var verticalSpace = UIUtils.dialogButtonHeight;
            var sliderleft = brushControlsBoxRect.x + margin;
	        var sybtitrLabelTop = brushControlsBoxRect.y + margin;
	        var captionLabelTop = sybtitrLabelTop;
            var valueLeft = sliderleft + labelWidth - margin;
			var valueWidth = 1.7f * labelWidth;


			// The box is sized for three slider rows, each 1.5 button heights apart.
			brushControlsBoxRect.height = verticalSpace * 4.5f;
            
            float sliderTop = verticalSpace/3.3f;
            GUI.Label(new Rect(sliderleft, sybtitrLabelTop, labelWidth - 2 * margin, verticalSpace), TextManager.GetText("Width "), UIUtils.LabelStyleRightWhite);
            GUI.Label(new Rect(sliderleft + labelWidth + valueWidth, sybtitrLabelTop, labelWidth/2, verticalSpace), string.Format("{0:0.0%}", pedigree.customScaleX), UIUtils.LabelStyleRightWhite);
            // Sliders are drawn under a GUI matrix scaled by GUIScale, so their rectangles are
            // divided by GUIScale to land at the same screen spot as the unscaled labels. The
            // matrix is reset right after, so the following labels are unaffected.
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one * GUIScale);
            // Each slider spans 0.7 to 1.1, and the label beside it shows the value as a
            // percentage with one decimal, so 0.835 appears as 83.5%.
            pedigree.customScaleX = GUI.HorizontalSlider(
                new Rect(valueLeft/GUIScale, 
                	(captionLabelTop+sliderTop)/GUIScale, 
                	valueWidth/GUIScale, 
                	verticalSpace/GUIScale),
                pedigree.customScaleX, 0.7f, 1.1f);
            // Rounding to three decimals turns 0.83456 into 0.835, so the value moves in steps of
            // 0.001.
            pedigree.customScaleX = Mathf.RoundToInt(pedigree.customScaleX * 1000f) / 1000f;
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
			var resized = false;
			if (Mathf.Abs(this.lastScale.x - pedigree.customScaleX) > delta)
			{
				Resize();
				resized = true;
			}

			captionLabelTop +=   verticalSpace * 1.5f;
			GUI.Label(new Rect(sliderleft, captionLabelTop, labelWidth - 2 * margin, verticalSpace), TextManager.GetText("Height "), UIUtils.LabelStyleRightWhite);
			GUI.Label(new Rect(sliderleft + labelWidth + valueWidth, captionLabelTop, labelWidth / 2, verticalSpace), string.Format("{0:0.0%}", pedigree.customScaleY), UIUtils.LabelStyleRightWhite);
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one * GUIScale);
			pedigree.customScaleY = GUI.HorizontalSlider(
				new Rect(valueLeft / GUIScale, 
					(captionLabelTop + sliderTop) / GUIScale, 
					valueWidth / GUIScale, 
					verticalSpace / GUIScale),
				pedigree.customScaleY, 0.7f, 1.1f);
			pedigree.customScaleY = Mathf.RoundToInt(pedigree.customScaleY * 1000f) / 1000f;
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
			if (Mathf.Abs(this.lastScale.y - pedigree.customScaleY) > delta)
			{
				Resize();
				resized = true;
			}
			
			captionLabelTop +=   verticalSpace * 1.5f;
			GUI.Label(new Rect(sliderleft, captionLabelTop, labelWidth - 2 * margin, verticalSpace), TextManager.GetText("Length "), UIUtils.LabelStyleRightWhite);
			GUI.Label(new Rect(sliderleft + labelWidth + valueWidth, captionLabelTop, labelWidth / 2, verticalSpace), string.Format("{0:0.0%}", pedigree.customScaleZ), UIUtils.LabelStyleRightWhite);
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one * GUIScale);
			pedigree.customScaleZ = GUI.HorizontalSlider(
				new Rect(valueLeft / GUIScale, 
					(captionLabelTop + sliderTop) / GUIScale, 
					valueWidth / GUIScale, 
					verticalSpace / GUIScale),
				pedigree.customScaleZ, 0.7f, 1.1f);
			pedigree.customScaleZ = Mathf.RoundToInt(pedigree.customScaleZ * 1000f) / 1000f;
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
			if (Mathf.Abs(this.lastScale.z - pedigree.customScaleZ) > delta)
			{
				Resize();
				resized = true;
			}

	        // The values are recorded only after all three checks, and only when a resize happened,
	        // so one frame resizes once for each axis that changed.
	        if (resized)
	        {
	            lastScale.x = pedigree.customScaleX;
	            lastScale.y = pedigree.customScaleY;
	            lastScale.z = pedigree.customScaleZ;
	        }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }


    #endregion

    /// <summary>
    /// Touches do not change the model in this mode.
    /// </summary>
    protected override void DoPaint(TouchEvents currentTouchEvent, RaycastHit hit, MeshCollider meshCollider)
    {

    }

	private void Resize()
	{
		// Rescales the model from the pedigree's current custom scale values.
		AnimalFactory.ScaleAnimalGameObject(this.paintedGameObject, this.pedigree);
	}

    protected override void Save()
    {
        // Only the pedigree, with its custom scale values, is saved.
        SpritePackages.SaveAnimalPedigree(pedigree, pedigree.name);
    }


    #region Navigation
    
        protected override void Exit()
        {
            // Other game controls are disabled before navigating back.
            GameObject.Find("Game").GetComponent<GameMenuScript>().DisableOtherGameControls();
            NavigationController.GoBack(true);
        }

        #endregion

}
