/*
 * Sets up scaling mode: the menu starts hidden and has no back button. EnableOtherGameControls
 * spreads its steps over frames, turning on the camera's zoom-and-pan and snapshot scripts and
 * then adding an AnimalScaler to the "Game" object. DisableOtherGameControls turns both scripts
 * off and destroys the scaler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

	public class ScalerGameMenuScript : GameMenuScript
	{
		public override bool BackButtonEnabled {get {return false;}}
		public override TextAnchor TitleAlignment {get {return TextAnchor.MiddleCenter;}}
		
		protected void Start ()
		{
			base.Start();
			// Assigned after base.Start, so the menu ends up hidden whatever the base set.
			ShowMenu = false;
		}
		public override void DoGameOverActions()
		{
		}
		
		public override IEnumerator EnableOtherGameControls()
		{
			yield return null;
			((ZoomAndPanScene)Camera.main.transform.GetComponent(typeof(ZoomAndPanScene))).enabled = true;
			yield return null;
			((TakeSnapshotScript)Camera.main.transform.GetComponent(typeof(TakeSnapshotScript))).enabled = true;
			yield return null;
			GameObject.Find ("Game").AddComponent<AnimalScaler>();
			yield return null;
		}
		
		public override void DisableOtherGameControls()
		{
			((ZoomAndPanScene)Camera.main.transform.GetComponent(typeof(ZoomAndPanScene))).enabled = false;
			((TakeSnapshotScript)Camera.main.transform.GetComponent(typeof(TakeSnapshotScript))).enabled = false;
			DestroyImmediate(GameObject.Find ("Game").GetComponent<AnimalScaler>());
		}
}
