/*
 * Shows a preview of the selected animal and lets the player open its paint, sculpt, scale or
 * rename screens, delete it, or edit its custom breed name. Start sets up the preview around a
 * scene point, loads the pedigree and starts a coroutine that loads the model. The model arrives
 * through a static event. OnGUI draws nothing until it arrives. The breed-name text lives in a
 * field while the menu is open and is written to the pedigree only in OnDestroy. A confirmed
 * delete leaves deleteMode set, so OnDestroy skips that save.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

public class BreedingCustomizeMenuScript : GameMenuScript
{
  /// <summary>
  /// Position of Terrain/PaintCenter; the preview camera, lights and loaded animal are all set up
  /// around it.
  /// </summary>
  public Vector3 center;
  /// <summary>
  /// Assigned only by HandleGameObjectLoadedForPreview, so it stays null until the preview
  /// coroutine raises its event.
  /// </summary>
  GameObject animalGameObject;
  Pedigree pedigree;
  /// <summary>
  /// While true, OnGUI shows confirm and cancel instead of the edit buttons, and OnDestroy skips
  /// saving the breed name.
  /// </summary>
  bool deleteMode = false;
  /// <summary>
  /// Text-field buffer, seeded by LoadAnimal with the custom breed or, if that is empty, the
  /// breed's enum name.
  /// </summary>
  string animalCustomBreedName = string.Empty;

  public override bool BackButtonEnabled { get { return false; } }

  public override TextAnchor TitleAlignment { get { return TextAnchor.MiddleCenter; } }


  void Start()
  {
    base.Start();
    GameObject terrainPaintCenterGameObject = GameObject.Find("Terrain/PaintCenter");
    center = terrainPaintCenterGameObject.transform.position;

    // The handler is attached before LoadAnimal starts the coroutine, so it is in place before the
    // event can be raised.
    PreviewGameObjectSceneConfigurator.GameObjectLoadedForPreview += HandleGameObjectLoadedForPreview;
    if (Camera.main != null)
    {
      PreviewGameObjectSceneConfigurator.SetupCameraForAnimalPreview(center);
      PreviewGameObjectSceneConfigurator.SetupLightsForAnimalPreview(center);
    }
    LoadAnimal();
    DisableOtherGameControls();
  }
  
  void OnDestroy()
  {
    if (pedigree != null && !deleteMode)
    {
      // If the field still holds the default enum name that LoadAnimal filled in, it is stored as
      // an empty custom breed rather than as a copy of the default.
      if (string.Equals(pedigree.animalBreed.ToString(), animalCustomBreedName))
      {
        animalCustomBreedName = string.Empty;
      }
      animalCustomBreedName = animalCustomBreedName.Trim();
      // The pedigree is saved only when the trimmed text differs from the stored custom breed.
      if (!string.Equals(pedigree.customAnimalBreed, animalCustomBreedName))
      {
        pedigree.customAnimalBreed = animalCustomBreedName;
        SpritePackages.SaveAnimalPedigree(pedigree, pedigree.name);
      }
    }
    
    // The event is static, so the handler must be removed or it would keep pointing at this
    // destroyed menu.
    PreviewGameObjectSceneConfigurator.GameObjectLoadedForPreview -= HandleGameObjectLoadedForPreview;
    if (animalGameObject != null)
    {
      AnimalFactory.DestroyAnimal(animalGameObject);
    }
    base.OnDestroy();     
  }
       
  void OnGUI()
  {
    try
    {
      if (animalGameObject == null)
      {
        return;
      }
      float buttonWidth = PointsForWidth(MenuButtonWidthType.Mini);
      
      GUI.Label(new Rect(Screen.width * MenuScriptBase.hBase, Screen.height * 0.05f, Screen.width * 0.8f, Screen.height * 0.11f), animalGameObject.name, TitleStyle);

      if (deleteMode)
      {
        if (GUI.Button(new Rect(0.04f * Screen.width, 0.75f * Screen.height, buttonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("Cancel"), UIUtils.BreedingButtonStyle))
        {
          deleteMode = false;
        }
        if (GUI.Button(new Rect(0.04f * Screen.width, 0.55f * Screen.height, buttonWidth, UIUtils.dialogButtonHeight), TextManager.GetText("Confirm Delete?\nNo Undo or Restore"), UIUtils.BreedingButtonStyle))
        {
          SpritePackages.DeleteAnimal(animalGameObject.name);
          NavigationController.GameParams.SelectedAnimalName = null;
          // The selected animal is cleared and going back waits for the delayed coroutine;
          // deleteMode stays true, so OnDestroy does not save the deleted pedigree.
          StartCoroutine(DefaultGoBackDelayedCoroutine());
        }
      }
      else
      {
        // Shifts left by about half an icon width, so the icon column sits near 11% of the screen
        // width.
        float leftX = (0.11f * Screen.width) - UIUtils.IconButtonWidthHeight / 2.1f;
        
        if (MenuScriptBase.ShowIconButton(leftX, 0.35f * Screen.height, 1.0f, "BreedingGUISkin/Paint"))
        {
          // The index passed to GoNext picks the next menu: paint 0, sculpt 1, scale 2, rename 3.
          NavigationController.GoNext(0);
        }
        if (MenuScriptBase.ShowIconButton(leftX, 0.50f * Screen.height, 1.0f, "BreedingGUISkin/Sculpt"))
        {
          NavigationController.GoNext(1);
        }
        if (MenuScriptBase.ShowIconButton(leftX, 0.65f * Screen.height, 1.0f, "BreedingGUISkin/Scale"))
        {
          NavigationController.GoNext(2);
        }
        if (MenuScriptBase.ShowIconButton(leftX, 0.20f * Screen.height, 1.0f, "BreedingGUISkin/Rename"))
        {
          NavigationController.GoNext(3);
        }
        if (MenuScriptBase.ShowIconButton(0.84f * Screen.width, 0.5f * Screen.height, 1.0f, "BreedingGUISkin/Delete"))
        {
          deleteMode = true;
        }

        buttonWidth = UIUtils.dialogButtonWidth * 2.0f;
        // Only this rect's xMax and y are used, to place the text field to its right.
        Rect breedTextRect = new Rect((Screen.width - (buttonWidth)) / 2, Screen.height - 1.5f * UIUtils.dialogButtonHeight, UIUtils.dialogButtonWidth / 2.0f, UIUtils.dialogButtonHeight);
        GUIStyle breedTextFieldStyle = new GUIStyle(UIUtils.TextFieldStyleCentered);
        breedTextFieldStyle.normal.textColor = UIUtils.BreedingBlueColor;
        // Each GUI pass sanitizes the typed text before storing it, so whatever the sanitizer
        // removes never reaches the pedigree.
        animalCustomBreedName = XmlUtils.SanitizeXmlString(GUI.TextField(new Rect(breedTextRect.xMax, breedTextRect.y - UIUtils.dialogButtonHeight * 0.2f, buttonWidth, UIUtils.dialogButtonHeight), animalCustomBreedName, breedTextFieldStyle));
      }

      if (NavigationController.CanGoBack)
      {
        if (MenuScriptBase.ShowBackIconButton())
        {
          DefaultGoBack();
        }
      }
    }
    catch (Exception ex)
    {
      Debug.Log(ex);
    }
  }

  IEnumerator DefaultGoBackDelayedCoroutine()
  {
    // Ten null yields make DefaultGoBack run ten frames after the confirm click, outside the OnGUI
    // pass that handled it.
    for (int i = 0; i < 10; ++i)
    {
      yield return null;
    }
    DefaultGoBack();
  }

  void LoadAnimal()
  {
    if (animalGameObject != null)
    {
      AnimalFactory.DestroyAnimal(animalGameObject);
    }
    // Human previews use the rider name and other types use the animal name; if the name is empty,
    // "Zebra 1" is used.
    string animalName = (NavigationController.GameParams.SelectedAnimalTypeForGame != AnimalTypes.Human) ? 
      NavigationController.GameParams.SelectedAnimalName : NavigationController.GameParams.SelectedRiderName;
    if (string.IsNullOrEmpty(animalName))
    {
      animalName = "Zebra 1";
    }
    pedigree = SpritePackages.LoadAnimalPedigree(animalName);
    animalCustomBreedName = pedigree.customAnimalBreed;
    if (string.IsNullOrEmpty(animalCustomBreedName))
    {
      animalCustomBreedName = pedigree.animalBreed.ToString();
    }
    StartCoroutine(PreviewGameObjectSceneConfigurator.LoadAndSetupAnimalGameObjectForPreview(animalName, center));
  }

  void HandleGameObjectLoadedForPreview(GameObject gameObject)
  {
    animalGameObject = gameObject;
  }
  
  public override void DoGameOverActions()
  {
  
  }
  
  public override IEnumerator EnableOtherGameControls()
  {
    yield return null;
  }

  public override void DisableOtherGameControls()
  {
    Camera.main.transform.GetComponent<ZoomAndPanScene>().enabled = false;
    Camera.main.transform.GetComponent<TakeSnapshotScript>().enabled = false;
  }

}
