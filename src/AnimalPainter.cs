/*
 * Lets the player recolor a customized animal or piece of ammunition by touch. A brush paints
 * pixels under the touch, a fill runs as a coroutine over body-part regions, and untextured
 * materials are tinted directly. Each stroke begins in DoPaint, which pushes a snapshot of all
 * textures and material colors onto a small undo stack and resolves the touched submesh's material
 * and texture. It then paints and records the texture by name in two dirty dictionaries. Update
 * uploads dirty textures every fifth frame, and Save writes the textures listed for saving. While
 * a fill runs, OnGUI shows only a progress bar and the color picker stays disabled until the
 * finish callback.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class AnimalPainter : AnimalCustomizationBase 
{

	#region Constructor, properties and private fields
	
	
		/// <summary>
		/// Returning true makes the base class and OnGUI show the brush and fill controls.
		/// </summary>
		protected override bool PaintControlsVisible { get { return true; } }

		private Texture2D _mask;
		private BodyPart[] _bodyPartsMatrix;

		/// <summary>
		/// Loaded on first read from a resource path chosen by animal type and the current texture
		/// width, then cached, so a later change of tex width does not reload it; it is read only
		/// on the horse fill path, after tex has been set.
		/// </summary>
		protected Texture2D Mask
		{
			get
			{
				if (_mask == null)
				{
					_mask = Resources.Load(Paths.BuiltInTextureMaskPath(this.pedigree.animalType, this.tex.width)) as Texture2D;
				}
				return _mask;
			}
		}

		/// <summary>
		/// Per-pixel body part table built once from Mask and cached; passed to the horse fill so
		/// it can restrict the fill to the chosen parts.
		/// </summary>
		protected BodyPart[] BodyPartsMatrix
		{
			get
			{
			
				if (_bodyPartsMatrix == null)
				{
					_bodyPartsMatrix = TextureAnalytics.BodyPartPixelsFromMaskTexture(Mask);				
				}
				return _bodyPartsMatrix;
			}
		}

		/// <summary>
		/// Textures and untextured materials of the painted object; snapshotted for undo and
		/// refreshed after undo or a coat change.
		/// </summary>
		List<Texture2D> allTextures = null;
		List<Material> allNonTexturedMaterials = null;
		long frameCounter = 0;
		/// <summary>
		/// Set when a fill coroutine starts and cleared by texturePaintFinished; while true, no new
		/// fill starts and OnGUI draws only the progress bar fed by fillProgressPercents.
		/// </summary>
		bool fillInProgress = false;
		int fillProgressPercents = 0;

		#endregion	
		
		private Texture2D brushIconTexture = null;
		private Texture2D fillIconTexture = null;
		private Texture2D brushGreyIconTexture = null;
		private Texture2D fillGreyIconTexture = null;

		/// <summary>
		/// Both are keyed by texture name so a texture is queued at most once; Update empties the
		/// apply set after upload, while the save set keeps growing and feeds Save for
		/// multi-texture animals.
		/// </summary>
		Dictionary<string, Texture2D> dirtyTexturesForApplyDictionary = new Dictionary<string, Texture2D>();
		Dictionary<string, Texture2D> dirtyTexturesForSaveDictionary = new Dictionary<string, Texture2D>();

		/// <summary>
		/// Each entry maps a texture or material name to its pixels, or to a one-element array
		/// holding a material color; the stack is built with a limit of 3.
		/// </summary>
		LimitedSizeStack<Dictionary<string, Color32[]>> undoStack = new LimitedSizeStack<Dictionary<string, Color32[]>>(3);

		private ProgressBar progressBar = new ProgressBar();

		#region Painter: generic methods overloading

		
		void Start()
		{
			
			base.Start();
			
			// Collects paint targets and pushes an initial snapshot, so the Undo button appears
			// from the start and can restore the loaded look.
			allTextures = this.GetAllTextures();
			allNonTexturedMaterials = GameObjectUtils.GetAllNonTexturedMaterials(paintedGameObject);

			SaveUndoPaint(allTextures, allNonTexturedMaterials);

			brush.color = new Color(1f, 0.5f, 0.25f);

			brushIconTexture = Resources.Load("GUI/BreedingGUISkin/Brush") as Texture2D;
			fillIconTexture = Resources.Load("GUI/BreedingGUISkin/Roller") as Texture2D;
			brushGreyIconTexture = Resources.Load("GUI/BreedingGUISkin/BrushGrey") as Texture2D;
			fillGreyIconTexture = Resources.Load("GUI/BreedingGUISkin/RollerGrey") as Texture2D;

			paintMode = PaintModes.Brush;

			// Reuses an existing palette object found by name or instantiates one, then centers it
			// and snaps the camera onto it.
			var palleteGo = GameObject.Find(PALETTE) as GameObject;
			if (palleteGo == null)
			{
				palleteGo = Instantiate(Resources.Load(Paths.PathToPalette)) as GameObject;
			}
			palleteGo.name = PALETTE;
			palleteGo.transform.position = new Vector3(center.x, center.y, center.z);

			var zoom = Camera.main.GetComponent<ZoomAndPanScene>();
			zoom.setTargetImmediately(palleteGo.transform);
			zoom.MoveCameraImmediately();

		}

		void Update()
		{

			base.Update();

			// Painting only changes texture data in CPU memory; uploading every fifth frame
			// batches the Apply calls during a stroke instead of running one per touch event.
			frameCounter++;
			if (dirtyTexturesForApplyDictionary.Count > 0 && frameCounter % 5 == 0)
			{
				// Iterates a copy because entries are removed from the dictionary inside the loop.
				var sourceTextures = new List<Texture2D>();
				sourceTextures.AddRange(dirtyTexturesForApplyDictionary.Values);
				foreach (var texture in sourceTextures)
				{
					// Apply(false) uploads the pixels without regenerating mipmaps; the entry is
					// removed even when Apply throws.
					try
					{
						texture.Apply(false);
					}
					catch (UnityException)
					{
						//Unity was trying to destroy animal.
					}
					dirtyTexturesForApplyDictionary.Remove(texture.name);
				}
			}
		
		}

		void OnGUI()
		{

			try
			{
				// A running fill replaces the whole GUI with a progress bar, so no button can be
				// pressed until texturePaintFinished. With GUIScale 2 and a 1000-pixel-high
				// screen, the bar is 256 by 5 pixels, centered horizontally, with its top 120
				// pixels above the bottom edge, since 0.12 of 1000 exceeds 4 times 5.
				if (this.fillInProgress)
				{
					float progressWidth = 128 * UIUtils.GUIScale;
					float progressHeight = 2.5f * UIUtils.GUIScale;
					float progressBarScreenLeftMargin = (Screen.width - progressWidth) / 2;
					float progressBarScreenBottomMargin = Mathf.Max(progressHeight * 4, Screen.height * 0.12f);

					var progressBarPosition = new Rect(progressBarScreenLeftMargin, Screen.height - progressBarScreenBottomMargin, progressWidth, progressHeight);
										
					this.progressBar.Draw(progressBarPosition, this.fillProgressPercents);

				}
				else
				{
					//Draw all buttons, etc
					base.OnGUI();

					if (!showExitDialog && PaintControlsVisible)
					{

						//Draw buttons inside control boxes
						var GUIScale = UIUtils.GUIScale;
						margin = 2 * GUIScale;

						var top = brushControlsBoxRect.y;

						// showExitDialog is false in this branch, so the width is half of
						// dialogButtonWidth.
						float brushButtonWidth = (showExitDialog ? UIUtils.dialogButtonWidth : UIUtils.dialogButtonWidth / 2);

						var brushButtonRect = new Rect(brushControlsBoxRect.x + 50f * UIUtils.GUIScale - brushButtonWidth + 2*UIUtils.dialogMargin, top + margin, brushButtonWidth, buttonHeight);
						bool isBrushActive = paintMode == PaintModes.Brush;

						// An invisible button takes the click, and the icon drawn over it shows
						// the active mode in color and the other in grey; switching mode flags the
						// brush size preview for update.
						if (GUI.Button(brushButtonRect, string.Empty, UIUtils.InvisibleButtonStyle))
						{
							AnimalCustomizationBase.paintMode = PaintModes.Brush;
							this.brushSizeTextureNeedsUpdate = true;
						}
						GUI.DrawTexture(brushButtonRect, isBrushActive ? this.brushIconTexture : this.brushGreyIconTexture, ScaleMode.StretchToFill);

						var fillButtonRect = new Rect(brushControlsBoxRect.x + 50f * UIUtils.GUIScale - brushButtonWidth + 2*UIUtils.dialogMargin, top + buttonHeight + 2 * margin, brushButtonWidth, buttonHeight);
						bool isFillActive = paintMode == PaintModes.Fill;
						if (GUI.Button(fillButtonRect, string.Empty, UIUtils.InvisibleButtonStyle))
						{
							AnimalCustomizationBase.paintMode = PaintModes.Fill;
							this.brushSizeTextureNeedsUpdate = true;

						}
						GUI.DrawTexture(fillButtonRect, isFillActive ? this.fillIconTexture : this.fillGreyIconTexture, ScaleMode.StretchToFill);


						// Undo is offered whenever a snapshot is on the stack.
						if (undoStack.Count > 0 && GUI.Button(new Rect(animalControlsBoxRect.x + 2 * margin + buttonWidth, animalControlsBoxRect.y, buttonWidth, buttonHeight), TextManager.GetText("Undo"), UIUtils.BreedingButtonStyle))
						{
							UndoPaint();
						}

						// Only horses can swap their coat; the selector component is added once
						// and reports back through HandleTextureSelected.
						if (this.pedigree != null && this.pedigree.animalType == AnimalTypes.Horse && GUI.Button(new Rect(animalControlsBoxRect.x + 2 * margin + buttonWidth, animalControlsBoxRect.y + buttonHeight + margin, buttonWidth, buttonHeight), TextManager.GetText("Change coat"), UIUtils.BreedingButtonStyle))
						{
							if (this.gameObject.GetComponent<ListHorseTexturesMenuScript>() == null)
							{
								var textureSelector = this.gameObject.AddComponent<ListHorseTexturesMenuScript>();
								textureSelector.parentScript = this;
								textureSelector.TextureSelected += HandleTextureSelected;
							}
						}

						
					}
				}
			}
			catch (Exception ex)
			{
				Debug.Log(ex);
			}

		}

		void HandleTextureSelected(Texture2D texture)
		{

			// Snapshots first so the coat change can be undone, then destroys the old main texture
			// before assigning the new one; a failure to destroy is only logged.
			SaveUndoPaint(this.allTextures, this.allNonTexturedMaterials);

			var material = AnimalFactory.GetMainTexturedMaterial(this.paintedGameObject, this.pedigree.animalType);

			try
			{
				Destroy(material.mainTexture);
			}
			catch (Exception ex)
			{
				Debug.Log(ex);
			}

			material.mainTexture = texture;
			
			// The painted set now includes the new texture, so later snapshots and fills use it.
			allTextures = this.GetAllTextures();
			allNonTexturedMaterials = GameObjectUtils.GetAllNonTexturedMaterials(paintedGameObject);

			this.changedAfterLastSave = true;

		}
	
	
		protected override void DoPaint(TouchEvents currentTouchEvent, RaycastHit hit, MeshCollider meshCollider)
		{

			// A Began touch starts a stroke: it snapshots for undo, then resolves which material
			// and texture the later Moved and Ended events will paint.
			if (currentTouchEvent == TouchEvents.Began)
			{
				SaveUndoPaint(allTextures, allNonTexturedMaterials);

				touchedMeshCollider = meshCollider;
				int submeshCount = meshCollider.sharedMesh.subMeshCount;

				int submeshIndex = -1;
				Mesh mesh = meshCollider.sharedMesh;
				// The hit triangle indexes the whole mesh's triangle list. Its three vertex
				// indices are searched in each submesh, and the first submesh holding that exact
				// triangle gives the material index; if none matches, submeshIndex stays -1.
				int hitTriangle = (int)hit.triangleIndex;
				int subHit0 = mesh.triangles[hitTriangle * 3];
				int subHit1 = mesh.triangles[hitTriangle * 3 + 1];
				int subHit2 = mesh.triangles[hitTriangle * 3 + 2];
				for (int i = 0; i < submeshCount; i++)
				{

					int[] tris = mesh.GetTriangles(i);
					for (int j = 0; j < tris.Length; j += 3)
					{
						if (tris[j] == subHit0 && tris[j + 1] == subHit1 && tris[j + 2] == subHit2)
						{
							submeshIndex = i;
							break;
						}
					}
					if (submeshIndex != -1)
					{
						break;
					}
				}

				// Without a renderer registered for this collider, both targets are cleared, so
				// the rest of the stroke paints nothing.
				if (!this.colliderGameObjectsDictionary.ContainsKey(meshCollider))
				{
					Debug.Log("Textures not found for mesh collider " + meshCollider);
					tex = null;
					material = null;
				}
				else
				{
					material = colliderGameObjectsDictionary[meshCollider].GetComponent<Renderer>().materials[submeshIndex];
					tex = material.mainTexture as Texture2D;
					// A texture whose lowercased name contains any ignored fragment is dropped,
					// which leads to the material color path below; a material matched the same
					// way is dropped too, leaving nothing to paint.
					if (tex != null)
					{
						foreach (var partsOfTextureNameToIgnore in AnimalFactory.PartsOfTextureNamesToIgnoreLowercase)
						{
							if (tex.name.ToLower().Contains(partsOfTextureNameToIgnore))
							{
								tex = null;
								break;
							}
						}
					}
				
					if (material != null)
					{
						foreach (var partsOfMaterialNameToIgnore in AnimalFactory.PartsOfTextureNamesToIgnoreLowercase)
						{
							if (material.name.ToLower().Contains(partsOfMaterialNameToIgnore))
							{
								material = null;
								break;
							}
						}
					}
				}


			}
			else if (currentTouchEvent == TouchEvents.Moved || currentTouchEvent == TouchEvents.Ended)
			{
				// Moving onto another collider ends the stroke by resetting mode, so a stroke
				// never spreads across meshes.
				if (meshCollider != touchedMeshCollider)
				{
					mode = Modes.None;
					return;
				}
			}

			//Paint
			if (tex != null)
			{
				try
				{
					switch (paintMode)
					{
					case PaintModes.Brush:
						// UV coordinates run from 0 to 1 and are scaled to pixels; UV (0.25, 0.5)
						// on a 1024 by 512 texture becomes (256, 256).
						var texturecoord = hit.textureCoord;
						texturecoord.x *= tex.width;
						texturecoord.y *= tex.height;

						PaintUtils.Paint(texturecoord,
							brush.size,
							brush.color,
							brush.hardness,
							true,
							applyGrayscaleMapRatio,
							tex);

						this.changedAfterLastSave = true;

						break;
					case PaintModes.Fill:
						// Only one fill runs at a time, and resetting mode stops the stroke so
						// Moved events do not start more.
						if (!this.fillInProgress)
						{
							fillInProgress = true;
							mode = Modes.None;
							var textureCoord = hit.textureCoord;
							textureCoord.x *= tex.width;
							textureCoord.y *= tex.height;
							// The pixel under the touch is rounded to integer coordinates, and its
							// current color is read from the texture.
							var touchedPixel = new Point(
								Mathf.RoundToInt(textureCoord.x),
								Mathf.RoundToInt(textureCoord.y),
								Color.black);
							touchedPixel.color = tex.GetPixel(touchedPixel.x, touchedPixel.y);
							// Ammunition and non-horse animals fill every body part without a body
							// part matrix; horses fill by regions read from Mask.
							var fillByGrayMask = this.CustomizedGameObjectIsAmmunition || (this.CustomizedGameObjectIsAnimal && this.pedigree.animalType != AnimalTypes.Horse);


							if (fillByGrayMask)
							{
								var bodyPartList = new List<BodyPart>() { BodyPart.All };
								StartCoroutine(TexturePaint.PaintBodyPartHSL(
								                                             this.tex,
								                                             null,
								                                             brush.color,
								                                             bodyPartList,
								                                             25000,
								                                             brush.hardness,
								                                             this.texturePaintProgressChanged,
								                                             this.texturePaintFinished)
								                                         );
							}
							else
							{
								// For a horse, the touched pixel's body part decides the fill: a
								// part in SeparateFillBodyParts is filled alone, and any other
								// part fills the shared CommonFillBodyParts group.
								BodyPart bodyPart =
									(this.CustomizedGameObjectIsAnimal && this.pedigree.animalType == AnimalTypes.Horse) 
										? TextureAnalytics.BodyPartAtPixels(this.Mask, touchedPixel.x, touchedPixel.y) 
										: BodyPart.All;
								var bodyPartsList = 
									TexturePaint.SeparateFillBodyParts.Contains(bodyPart) 
										? new List<BodyPart>() { bodyPart } 
										: TexturePaint.CommonFillBodyParts;
								StartCoroutine(TexturePaint.PaintBodyPartHSL(
									this.tex,
									this.BodyPartsMatrix,
									brush.color,									
									bodyPartsList,
									25000,
									brush.hardness,
									this.texturePaintProgressChanged,
									this.texturePaintFinished)
								);
							}

							// The color picker stays disabled until texturePaintFinished
							// re-enables it.
							this.EnableColorPicker(false);
							this.changedAfterLastSave = true;
						}
						break;
					}

					//Mark as dirty
					if (!dirtyTexturesForSaveDictionary.ContainsKey(tex.name))
					{
						dirtyTexturesForSaveDictionary.Add(tex.name, tex);
					}
					if (!dirtyTexturesForApplyDictionary.ContainsKey(tex.name))
					{
						dirtyTexturesForApplyDictionary.Add(tex.name, tex);
					}

				}
				catch (Exception ex)
				{
					Debug.Log(ex);
				}


			}
			else if (this.material != null) 
			{
				// Untextured targets take the brush RGB but keep their own alpha.
				var newColor = new Color(brush.color.r, brush.color.g, brush.color.b, material.color.a);
				material.color = newColor;
				this.changedAfterLastSave = true;
			}
				
		}

		/// <summary>
		/// Callback handed to the fill coroutine; finishing allows new fills, restores the full GUI
		/// and re-enables the picker.
		/// </summary>
		private void texturePaintFinished()
		{
			this.fillInProgress = false;
			this.EnableColorPicker(true);
		}

		/// <summary>
		/// Progress callback from the fill coroutine; the value is drawn by the progress bar in
		/// OnGUI.
		/// </summary>
		private void texturePaintProgressChanged(int progress)
		{
			this.fillProgressPercents = progress;

		}

	
		/// <summary>
		/// Ammunition yields the textures of all its textured materials, and a horse only its main
		/// material's texture. Other animals yield all textured material textures except those
		/// whose names contain an ignored fragment. Each branch falls back to the _MainTex property
		/// when mainTexture is not a Texture2D.
		/// </summary>
		protected List<Texture2D> GetAllTextures()
        {
			var textures = new List<Texture2D>();
			if (CustomizedGameObjectIsAmmunition)
			{
			
				var materials = GameObjectUtils.GetTexturedMaterials(this.paintedGameObject);
				foreach (var material in materials)
				{
					var texture = (material.mainTexture as Texture2D);
					if (texture == null)
					{
						texture = (material.GetTexture("_MainTex") as Texture2D);
					}
					if (texture != null)
					{
						textures.Add(texture);
					}
				}
				
			} 
			else if (pedigree.animalType == AnimalTypes.Horse)
			{
				var material = AnimalFactory.GetMainTexturedMaterial(this.paintedGameObject, this.pedigree.animalType);
				var texture = (material.mainTexture as Texture2D);
				if (texture == null)
				{
					texture = (material.GetTexture("_MainTex") as Texture2D);
				}
				if (texture != null)
				{
					textures.Add(texture);
				}
			} 
			else
			{
			
				var materials = AnimalFactory.GetTexturedMaterials(this.paintedGameObject);
				foreach (var material in materials)
				{

					var texture = material.mainTexture as Texture2D;
					if (texture == null)
					{
						texture = material.GetTexture("_MainTex") as Texture2D;
					}
					if (texture != null)
					{
						bool skip = false;
						foreach (var partOf in AnimalFactory.PartsOfTextureNamesToIgnoreLowercase)
						{
							if (texture.name.ToLowerInvariant().Contains(partOf))
							{
								skip = true;
								break;
							}
						}
						if (!skip)
						{
							textures.Add(texture);
						}
					}
				}
			
			}

			return textures;

		}
	
		private void SaveUndoPaint(List<Texture2D> textures, List<Material> nonTexturedMaterials)
		{

			var undoDictionary = new Dictionary<string, Color32[]>();
			
			// Entries are keyed by name, with textures and materials sharing one key space, so the
			// first object with a given name wins. A texture whose pixels cannot be read is logged
			// and left out, so it cannot be restored.
			foreach (var texture in textures)
			{
				if (!undoDictionary.ContainsKey(texture.name))
				{
					try
					{
						undoDictionary.Add(texture.name, texture.GetPixels32());
					}
					catch (Exception e)
					{
						Debug.Log(e);
						Debug.Log("Texture " + texture.name + " is not readable! Cannot be painted!");
						continue;
					}
				}
			}

			foreach (var material in nonTexturedMaterials)
			{
				if (!undoDictionary.ContainsKey(material.name))
				{
					// A material color is stored as a one-element Color32 array to fit the same
					// dictionary type; UndoPaint reads element 0.
					undoDictionary.Add(material.name, new Color32[] { material.color });
				}
			}

			undoStack.Push(undoDictionary);
		}

		private void UndoPaint()
		{
			if (undoStack.Count > 0)
			{

				// Targets are collected afresh and restored by name, so entries for names no
				// longer on the object are ignored. Apply(true, false) rebuilds mipmaps and keeps
				// the texture readable for further painting.
				var undoPaint = undoStack.Pop();

				this.allTextures = this.GetAllTextures();
				foreach (var texture in this.allTextures)
				{
					if (undoPaint.ContainsKey(texture.name))
					{
						texture.SetPixels32(undoPaint[texture.name]);
						texture.Apply(true, false);
					}
				}
				this.allNonTexturedMaterials = GameObjectUtils.GetAllNonTexturedMaterials(this.paintedGameObject);
				foreach (var material in this.allNonTexturedMaterials)
				{
					if (undoPaint.ContainsKey(material.name))
					{
						material.color = undoPaint[material.name][0];
					}
				}
			}
		
		}

		#endregion

		protected override void Save()
		{
			// Ammunition saves the texture of its first textured material and the colors of its
			// untextured materials into its info record. Horses save their textured object as a
			// whole, and other animals save only the textures DoPaint marked dirty.
			if (CustomizedGameObjectIsAmmunition)
			{
				var materials = GameObjectUtils.GetTexturedMaterials(paintedGameObject);
				if (materials.Count > 0)
				{
					var mainGarmentMaterial = materials[0];
					
					tex = mainGarmentMaterial.mainTexture as Texture2D;
					AmmunitionFactory.SaveCustomTextureForAmmunition(this.ammunitionInfo.Name, tex);
				
				}
				this.ammunitionInfo.Materials = GameObjectUtils.GetColors(allNonTexturedMaterials).ToArray();
				SpritePackages.SaveAmmunitionInfo(this.ammunitionInfo, this.ammunitionInfo.Name);
			}
			else
			{
				if (pedigree.animalType == AnimalTypes.Horse)
				{

					AnimalFactory.SaveAnimalTexture(this.paintedGameObject, pedigree.animalType);
				}
				else
				{
					AnimalFactory.SaveAnimalMultiTexture(pedigree, dirtyTexturesForSaveDictionary.Values);
				}
			}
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
