/*
 * Lets the player reshape an animal mesh by brushing on it, and provides a corner color picker
 * with a row of recently used colors. AnimalSculptor copies the unmodified built-in mesh in Start,
 * builds mirror groups from that copy and coincident-vertex links from the painted mesh, then on
 * each brush event pushes nearby vertices along their normals, clamps them against the copy,
 * re-mirrors them across x = 0 and re-welds coincident vertices. Undo snapshots are taken at
 * startup and at each stroke start, and Save stores per-vertex offsets from the copy.
 * ColorPickerScript publishes its on-screen box through a static rect so touch handling can
 * hit-test it, and reports choices through ColorPickedEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Vertex indices from the painted mesh, the collider mesh and the copied original mesh are used
/// interchangeably, so all three are expected to share vertex count and order.
/// </summary>
public class AnimalSculptor : AnimalCustomizationBase {
	
	private const bool limitDeformation = true;
	/// <summary>
	/// Largest distance, in mesh-local units, a vertex may drift from its original position before
	/// DoPaint clamps it.
	/// </summary>
	private const float maxDeformDistance = 0.03f;

	/// <summary>
	/// One entry per painted-mesh vertex; stays null for vertices with no other vertex at the same
	/// position, otherwise lists every other index at that position.
	/// </summary>
	private VertexConnection[] vertexConnections;
	/// <summary>
	/// Maps each original-mesh vertex index to itself plus every index within 1e-3 of it or of its
	/// mirror across x = 0; built once in Start, so sculpting never changes the grouping.
	/// </summary>
	private Dictionary<int, List<int>> symmetricalVertexGroups = new Dictionary<int, List<int>>();

	/// <summary>
	/// Separate copy of the unmodified built-in mesh, the reference for clamping in DoPaint and for
	/// the offsets written by Save.
	/// </summary>
	private Mesh originalMesh;

	/// <summary>
	/// Main texture each material had before hideTextures cleared it, so showTextures can put it
	/// back.
	/// </summary>
	Dictionary<Material, Texture2D> originalMaterialTextures = new Dictionary<Material, Texture2D>();
	List<Material> texturedMaterials;
	bool texturesVisible;
	
	Texture2D addIconTexture;
	Texture2D subtractIconTexture;
	Texture2D addIconTextureGrey;
	Texture2D subtractIconTextureGrey;

	/// <summary>
	/// Vertex snapshots for Undo, constructed with 3 as its size argument.
	/// </summary>
	private LimitedSizeStack<Vector3[]> undoStack = new LimitedSizeStack<Vector3[]>(3);

	/// <summary>
	/// Returning true enables the brush, undo and coat buttons in OnGUI whenever no exit dialog is
	/// shown and a pedigree is set.
	/// </summary>
	protected override bool PaintControlsVisible {
		get {
			return true;
		}
	}

	private void Start() {

		base.Start();

		// White selects raising; DoPaint derives the push direction from the brush color's
		// grayscale.
		brush.color = Color.white;

		addIconTexture = Resources.Load("GUI/BreedingGUISkin/Add") as Texture2D;
		subtractIconTexture = Resources.Load("GUI/BreedingGUISkin/Subtract") as Texture2D;
		addIconTextureGrey = Resources.Load("GUI/BreedingGUISkin/AddGrey") as Texture2D;
		subtractIconTextureGrey = Resources.Load("GUI/BreedingGUISkin/SubtractGrey") as Texture2D;

		addedHeight = 2.5f;

		float angle;
		// Places lights on a 100-unit circle around center at quarter-turn steps, each turned by
		// its angle minus a quarter turn, converted from radians to degrees.
		for (angle = 0; angle < 2 * Mathf.PI; angle += Mathf.PI / 2) {
			float lightX = center.x + 100 * Mathf.Cos(angle);
			float lightZ = center.z + 100 * Mathf.Sin(angle);
			GameObject light = CreateLight();
			light.transform.position = new Vector3(lightX, 1, lightZ);
			light.transform.rotation = Quaternion.Euler(0, (angle - Mathf.PI / 2) * 180 / Mathf.PI, 0);
		}

		// A light half a unit above center pointing straight down; after it the scene's main light
		// is dimmed and ambient set for the sculpting view.
		GameObject topLight = CreateLight();
		topLight.transform.position = center + Vector3.up * 0.5f;
		topLight.transform.rotation = Quaternion.Euler(-90, 0, 0);

		GameObject lightGO = GameObject.Find("Lights/Directional light");
		lightGO.GetComponent<Light>().intensity = 0.29f;
		RenderSettings.ambientLight = new Color(0.6f, 0.6f, 0.6f);

		if (CustomizedGameObjectIsAmmunition) {
			texturedMaterials = GameObjectUtils.GetTexturedMaterials(paintedGameObject);
		} else {
			texturedMaterials = AnimalFactory.GetTexturedMaterials(paintedGameObject);
		}

		// Only the first texture seen per material is recorded, so a material listed twice keeps
		// its first entry.
		foreach (Material mat in texturedMaterials) {
			if (!originalMaterialTextures.ContainsKey(mat)) {
				originalMaterialTextures.Add(mat, mat.mainTexture as Texture2D);
			}
		}

		// Sculpting starts with coat textures removed and materials greyed; the coat button
		// restores them.
		hideTextures();

		string path = Paths.PathToBuiltInAnimalModel3D(pedigree.animalType, pedigree.animalBreed, pedigree.gender, pedigree.growth, false);

		UnityEngine.Object prefab = Resources.Load(path);
		if (prefab == null) {
			Debug.Log("3D model at path " + path + " is NULL");
		}

		GameObject originalPrefab = (GameObject)Instantiate(prefab);
		// Moved far off to y 10000 while its mesh is copied, then the instance is destroyed.
		originalPrefab.transform.position = new Vector3(0, 10000, 0);
		// Instantiating the mesh gives a separate Mesh, so edits to the painted mesh never reach
		// this reference.
		originalMesh = (Mesh)Instantiate(originalPrefab.GetComponentInChildren<SkinnedMeshRenderer>().sharedMesh);
		Destroy(originalPrefab);

		FindSymmetricalVertices(originalMesh);

		SkinnedMeshRenderer meshRenderer = paintedGameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		Mesh mesh = meshRenderer.sharedMesh;
		Vector3[] vertices = mesh.vertices;

		vertexConnections = new VertexConnection[vertices.Length];

		// Pairwise O(n²) scan; Unity's Vector3 == counts nearly equal positions as equal, so every
		// group of vertices sharing one position gets linked both ways.
		for (int i1 = 0; i1 < vertices.Length; i1++) {

			Vector3 v1 = vertices[i1];
			// Connection objects are allocated only when a match is found, so vertices without a
			// partner keep null.
			VertexConnection c1 = vertexConnections[i1];

			for (int i2 = i1 + 1; i2 < vertices.Length; i2++) {
				if (v1 == vertices[i2]) {
					VertexConnection c2 = vertexConnections[i2];
					if (c2 == null) {
						c2 = vertexConnections[i2] = new VertexConnection();
					}
					if (c1 == null) {
						c1 = vertexConnections[i1] = new VertexConnection();
					}
					c1.connections.Add(i2);
					c2.connections.Add(i1);
				}
			}
		}

		// The first snapshot holds the shape as loaded, so Undo can always return to it.
		SaveUndoSculptor();

		ZoomAndPanScene zoomAndPanScene = Camera.main.GetComponent<ZoomAndPanScene>();
		zoomAndPanScene.yMinLimit = -60;
		zoomAndPanScene.cameraAdjustMinAlititde = 0.1f;
		zoomAndPanScene.setTargetImmediately(paintedGameObject.transform);

		paintMode = PaintModes.Brush;
	}

	private void Update() {
		base.Update();
	}

	private void OnGUI() {

		try {

			base.OnGUI();

			if (!showExitDialog && pedigree != null && PaintControlsVisible) {

				float scale = UIUtils.GUIScale;
				margin = 2 * scale;

				float y = brushControlsBoxRect.y;
				// Inside this branch showExitDialog is false, so the width is always half of
				// dialogButtonWidth.
				float width = !showExitDialog ? UIUtils.dialogButtonWidth / 2 : UIUtils.dialogButtonWidth;

				Rect brushButtonRect = new Rect(brushControlsBoxRect.x + margin, y, width, buttonHeight);
				// Add mode: white brush, and the brush preview is flagged for redraw.
				if (GUI.Button(brushButtonRect, string.Empty, UIUtils.InvisibleButtonStyle)) {
					brush.color = Color.white;
					brushSizeTextureNeedsUpdate = true;
				}
				GUI.DrawTexture(brushButtonRect, brush.color == Color.white ? addIconTexture : addIconTextureGrey, ScaleMode.ScaleToFit);
				
				Rect eraserButtonRect = new Rect(brushControlsBoxRect.x + margin, y + buttonHeight + margin, width, buttonHeight);
				// Subtract mode: black brush, which makes DoPaint's strength negative.
				if (GUI.Button(eraserButtonRect, string.Empty, UIUtils.InvisibleButtonStyle)) {
					brush.color = Color.black;
					brushSizeTextureNeedsUpdate = true;
				}
				GUI.DrawTexture(eraserButtonRect, brush.color == Color.black ? subtractIconTextureGrey : subtractIconTexture, ScaleMode.ScaleToFit);

				// Shown only while a snapshot exists; after Start that includes the initial one.
				if (undoStack.Count > 0) {
					Rect undoButtonRect = new Rect(animalControlsBoxRect.x + margin, animalControlsBoxRect.y + buttonHeight + margin, buttonWidth, buttonHeight);
					if (GUI.Button(undoButtonRect, TextManager.GetText("Undo"), UIUtils.BreedingButtonStyle)) {
						UndoSculptor();
					}
				}

				Rect showTexturesButtonRect = new Rect(animalControlsBoxRect.x + margin * 2 + buttonWidth, animalControlsBoxRect.y + buttonHeight + margin, buttonWidth, buttonHeight);
				// Toggles between the grey untextured look and the recorded original textures.
				if (GUI.Button(showTexturesButtonRect, TextManager.GetText(texturesVisible ? "Hide\ncoat" : "Show\ncoat"), UIUtils.BreedingButtonStyle)) {
					if (texturesVisible) {
						hideTextures();
					} else {
						showTextures();
					}
				}

			}

		} catch (Exception e) {
			Debug.Log(e);
		}
	}

	protected override void DoPaint(TouchEvents currentTouchEvent, RaycastHit hit, MeshCollider meshCollider) {

		// Each new stroke first snapshots the mesh, so one Undo reverts the whole stroke.
		if (currentTouchEvent == TouchEvents.Began) {
			SaveUndoSculptor();
		}

		// A stroke that moves onto a different collider is ended rather than continued on the new
		// part.
		if (currentTouchEvent == TouchEvents.Moved || currentTouchEvent == TouchEvents.Ended) {
			if (meshCollider != touchedMeshCollider) {
				mode = Modes.None;
				return;
			}
		}

		touchedMeshCollider = meshCollider;

		Mesh mesh = meshCollider.sharedMesh;
		Vector3[] vertices = mesh.vertices;
		Vector3[] normals = mesh.normals;

		int index = hit.triangleIndex;

		// Grayscale 1 (white) gives +0.5, pushing outward, and 0 (black) gives -0.5, pushing
		// inward; e.g. hardness 1 at deltaTime 0.02 gives 0.5 × 1 × 0.1 × 0.02 = 0.001.
		float strength = (brush.color.grayscale - 0.5f) * brush.hardness * 0.1f * Time.deltaTime;
		// Hit point converted into the local space of the object registered for this collider so
		// it can be compared with vertex positions.
		Vector3 position = colliderGameObjectsDictionary[meshCollider].transform.InverseTransformPoint(hit.point);

		// dist is squared distance plus 1, so it starts at 1 and the falloff divisor dist³ never
		// drops below 1. With brush.size 8: brushSize 48, 48² / 576 = 4, sizeLim = 1.004, so
		// vertices within about 0.063 units (√0.004) move.
		float brushSize = brush.size + 40;
		const float offset = 1;
		float sizePow2 = brushSize * brushSize;
		float sizeLim = 1 + 0.001f * sizePow2 / 576;

		List<int> deformedVerticesIndices = new List<int>();

		for (int i = 0; i < vertices.Length; i++) {

			var nv = vertices[i];
			var normal = normals[i];

			var delta = position - nv;
			float dist = delta.sqrMagnitude + offset;

			if (dist < sizeLim) {
				// Ramp up towards zero
				nv += strength * normal / (dist * dist * dist);
				// If the move leaves the 0.03 radius around the original vertex, the vertex is
				// rebuilt from its original position, pushed 0.03 along the normal in the stroke's
				// direction and scaled by the same falloff.
				if (Vector3.Distance(originalMesh.vertices[i], nv) > maxDeformDistance) {
					nv = originalMesh.vertices[i] + Mathf.Sign(strength) * maxDeformDistance * normal / (dist * dist * dist);
				}
				vertices[i] = nv;
				deformedVerticesIndices.Add(i);
			}
		}

		// Mirror first, then re-weld, so vertices sharing a position end on one point after
		// symmetry averaging has moved them.
		MakeSymmetrical(vertices);
		FixAllVertexConnections(vertices);
		// mesh.vertices returns a copy, so the edited array must be written back; bounds are then
		// recalculated for the new shape.
		mesh.vertices = vertices;
		mesh.RecalculateBounds();
	}

	/// <summary>
	/// Re-welds every vertex, not only those under the brush, because MakeSymmetrical also moves
	/// vertices on the mirrored side.
	/// </summary>
	private void FixAllVertexConnections(Vector3[] vertices) {
		List<int> allVerticesIndices = new List<int>();
		for (int i = 0; i < vertices.Length; i++) {
			allVerticesIndices.Add(i);
		}
		FixVertexConnections(vertices, allVerticesIndices);
	}

	/// <summary>
	/// Sets each listed vertex and all vertices linked to it to their mean position; e.g. two
	/// copies at z 0.01 and 0.03 both end at 0.02. Since every member of a group lists all the
	/// others, later members find the group already equal.
	/// </summary>
	private void FixVertexConnections(Vector3[] vertices, List<int> deformedVerticesIndices) {
		foreach (int i in deformedVerticesIndices) {
			VertexConnection vertexConnection = vertexConnections[i];
			if (vertexConnection != null) {
				Vector3 averagePosition = Vector3.zero;
				int numberAveraged = 0;

				Vector3 vertex = vertices[i];
				averagePosition += vertex;
				numberAveraged++;

				foreach (int connectedVertexIndex in vertexConnection.connections) {
					Vector3 connectedVertex = vertices[connectedVertexIndex];
					averagePosition += connectedVertex;
					numberAveraged++;
				}

				averagePosition /= numberAveraged;

				vertices[i] = averagePosition;

				foreach (int connectedVertexIndex in vertexConnection.connections) {
					vertices[connectedVertexIndex] = averagePosition;
				}
			}
		}

	}

	/// <summary>
	/// Ammunition is not saved here. For animals, stores each vertex's offset from the original
	/// mesh, e.g. (0,1,0) moved to (0,1.02,0) gives (0,0.02,0), keyed by object and mesh name.
	/// </summary>
	protected override void Save() {

		if (CustomizedGameObjectIsAmmunition) {
		} else {

			Vector3[] originalVertices = originalMesh.vertices;

			Mesh mesh = paintedGameObject.GetComponentInChildren<SkinnedMeshRenderer>().sharedMesh;
			Vector3[] vertices = mesh.vertices;

			Vector3[] translations = new Vector3[originalVertices.Length];
			for (int i = 0; i < originalVertices.Length; i++) {
				translations[i] = vertices[i] - originalVertices[i];
			}

			SpritePackages.SaveAnimalCustomizedMeshData(paintedGameObject.name, mesh.name, translations);
		}
	}

	protected override void Exit() {
		GameObject.Find("Game").GetComponent<GameMenuScript>().DisableOtherGameControls();
		NavigationController.GoBack(true);
	}

	/// <summary>
	/// Dim white directional light; Start combines several of them.
	/// </summary>
	private GameObject CreateLight() {
		GameObject lightObject = new GameObject("Directional Light");
		Light light = lightObject.AddComponent<Light>();
		light.color = Color.white;
		light.type = LightType.Directional;
		light.intensity = 0.05f;
		return lightObject;
	}

	/// <summary>
	/// O(n²) over the mesh; each group starts with its own index, so no group is ever empty.
	/// </summary>
	private void FindSymmetricalVertices(Mesh mesh) {
		symmetricalVertexGroups = new Dictionary<int, List<int>>();
		float threshold = 1e-3f;
		int count = 0;
		Vector3[] vertices = mesh.vertices;
		for (int i = 0; i < vertices.Length; i++) {
			symmetricalVertexGroups.Add(i, new List<int>());
			symmetricalVertexGroups[i].Add(i);
			Vector3 v = vertices[i];

			int c = 0;

			for (int j = 0; j < vertices.Length; j++) {
				if (i != j) {
					Vector3 v1 = vertices[j];
					// Mirror across the x = 0 plane; the second distance test also groups exact
					// duplicates.
					Vector3 mirror = new Vector3(-v.x, v.y, v.z);
					if (Vector3.Distance(mirror, v1) < threshold || Vector3.Distance(v, v1) < threshold) {
						c++;
						symmetricalVertexGroups[i].Add(j);
					}
				}
			}

			if (c > 0) {
				count++;
			}
		}
	}

	/// <summary>
	/// Averages |x|, y and z over each group, then gives every member the mean while keeping its x
	/// sign. Example: (0.10, 1, 2) and (-0.12, 1.02, 2) become (0.11, 1.01, 2) and (-0.11, 1.01,
	/// 2). Mathf.Sign returns 1 for 0, so a vertex at x = 0 takes the positive mean. Groups update
	/// the same array in order, so later groups see earlier results.
	/// </summary>
	private void MakeSymmetrical(Vector3[] vertices) {
		for (int i = 0; i < vertices.Length; i++) {
			List<int> symmetricalVerticesIndices = symmetricalVertexGroups[i];
			if (symmetricalVerticesIndices.Count > 0) {
				Vector3 averagePosition = new Vector3();
				foreach (int index in symmetricalVerticesIndices) {
					Vector3 v = vertices[index];
					averagePosition.x += Mathf.Abs(v.x);
					averagePosition.y += v.y;
					averagePosition.z += v.z;
				}
				averagePosition /= symmetricalVerticesIndices.Count;
				foreach (int index in symmetricalVerticesIndices) {
					vertices[index].x = Mathf.Sign(vertices[index].x) * averagePosition.x;
					vertices[index].y = averagePosition.y;
					vertices[index].z = averagePosition.z;
				}
			}
		}
	}

	/// <summary>
	/// Restores recorded textures and resets the tint to white.
	/// </summary>
	private void showTextures() {
		foreach (Material m in texturedMaterials) {
			if (originalMaterialTextures.ContainsKey(m)) {
				m.mainTexture = originalMaterialTextures[m];
			}
			m.color = new Color(1, 1, 1);
		}
		texturesVisible = true;
	}
	
	/// <summary>
	/// Clears textures and tints materials light grey; the originals stay in
	/// originalMaterialTextures.
	/// </summary>
	private void hideTextures() {
		foreach (Material m in texturedMaterials) {
			m.mainTexture = null;
			m.color = new Color(0.7f, 0.7f, 0.7f);
		}
		texturesVisible = false;
	}

	/// <summary>
	/// Copies the current vertex positions into a new array and pushes it.
	/// </summary>
	private void SaveUndoSculptor() {
		SkinnedMeshRenderer meshRenderer = paintedGameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		Mesh mesh = meshRenderer.sharedMesh;
		Vector3[] vertices = mesh.vertices;
		Vector3[] verticesForUndoStack = new Vector3[vertices.Length];

		for (int i = 0; i < vertices.Length; i++) {
			Vector3 v = vertices[i];
			verticesForUndoStack[i] = new Vector3(v.x, v.y, v.z);
		}

		undoStack.Push(verticesForUndoStack);
	}

	/// <summary>
	/// Replaces the renderer's mesh vertices with the latest snapshot and removes it from the
	/// stack.
	/// </summary>
	private void UndoSculptor() {
		if (undoStack.Count > 0) {
			Vector3[] verticesForUndoStack = undoStack.Pop();

			SkinnedMeshRenderer meshRenderer = paintedGameObject.GetComponentInChildren<SkinnedMeshRenderer>();
			Mesh mesh = meshRenderer.sharedMesh;
			mesh.vertices = verticesForUndoStack;
			mesh.RecalculateBounds();
		}
	}

}

/// <summary>
/// Draws a picker box near the top-right corner: current-color swatch and recent colors along the
/// top, the picker texture below, and a close button on the corner.
/// </summary>
public class ColorPickerScript : MonoBehaviour {

	private Rect pickerTextureRect;

	private Texture2D controlsBoxTexture;
	private Texture2D colorPickerTexture;
	private Texture2D pickedColorTexture;

	public int pickerWidth = 200;
	public int pickerHeight = 200;
	public int pickerRightMargin = 50;

	public Color pickedColor = Color.white;
	/// <summary>
	/// Color reported by the previous pick; alpha 0 marks that nothing has been picked yet.
	/// </summary>
	private Color lastPickedColor = new Color(0, 0, 0, 0);

	public delegate void ColorPickedEventHandler(Color color, ColorPickerScript picker);
	public event ColorPickedEventHandler ColorPickedEvent;

	public struct ColorWithTexture {
		public Color color;
		public Texture2D texture;
	}

	/// <summary>
	/// Static so handleEventAtScreenPoint can test touches without an instance; refreshed each
	/// OnGUI and zeroed in OnDestroy.
	/// </summary>
	public static Rect controlsBoxRect;

	/// <summary>
	/// Static, so recent colors are shared by all pickers and kept after one is destroyed; newest
	/// first.
	/// </summary>
	public static List<ColorWithTexture> pickedColorsTextures = new List<ColorWithTexture>();

	// Use this for initialization
	void Start () {

		controlsBoxTexture = UIUtils.TextureWithColor(Color.white);
		colorPickerTexture = Resources.Load(Paths.BuiltInGUITexturePath("ColorPicker")) as Texture2D;

		pickedColorTexture = new Texture2D(2, 2, TextureFormat.RGB24, false);
		PaintUtils.Paint(pickedColorTexture, pickedColor);	
	}

	void OnDestroy() {
		try {
			// Zeroing the rect stops handleEventAtScreenPoint from claiming touches once the
			// picker is gone.
			controlsBoxRect = new Rect(0, 0, 0, 0);

			if (controlsBoxTexture != null) {
				Destroy(controlsBoxTexture);
				controlsBoxTexture = null;
			}

			if (pickedColorTexture != null) {
				Destroy(pickedColorTexture);
				pickedColorTexture = null;
			}
		} catch (Exception e) {
			Debug.Log(e);
		}
	}

	void Update () {
		Vector2 currentTouchPosition = ScreenUtils.GetCurrentTouchPosition ();
		if (ColorPickerScript.handleEventAtScreenPoint (currentTouchPosition)) {
			if (ScreenUtils.GetCurrentTouchEvent () == TouchEvents.Ended) {
				if (IsInsidePickerTextureRect(currentTouchPosition)) {
					// On lifting a touch inside the picker area, the previous pick moves into the
					// recent list, then the current color is reported. The first pick adds
					// nothing, since lastPickedColor starts with alpha 0, and lastPickedColor only
					// changes when a handler is attached.
					if (lastPickedColor.a > 0) {
						AddPickedColorToTopList(lastPickedColor);
					}
					if (ColorPickedEvent != null) {
						ColorPickedEvent(pickedColor, this);
						lastPickedColor = pickedColor;
					}
				}
			}
		}
	}

	public void AddPickedColorToTopList(Color color) {

		// Colors already listed are skipped; object.Equals compares the boxed Color values.
		foreach (ColorWithTexture c in pickedColorsTextures) {
			if (object.Equals(color, c.color)) {
				return;
			}
		}

		ColorWithTexture ct = new ColorWithTexture();
		ct.color = color;
		ct.texture = UIUtils.TextureWithColor(color);
		pickedColorsTextures.Insert(0, ct);
		// Trims from the oldest end so the count stays below (pickerWidth − 25) / 25; with 200
		// that is 7, keeping at most 6 recent colors, which fit beside the current swatch in a
		// 200-wide row of 25-wide squares.
		while (pickedColorsTextures.Count >= (int)((float)(pickerWidth - 25) / 25)) {
			pickedColorsTextures.RemoveAt(pickedColorsTextures.Count - 1);
		}
	}

	void OnGUI() {

		try {

			float width = this.pickerWidth * UIUtils.GUIScale;
			float height = this.pickerHeight * UIUtils.GUIScale;
			float colorWidth = 25f * UIUtils.GUIScale;
			float colorHeight = 25f * UIUtils.GUIScale;
			// These locals shadow the integer fields with scaled values.
			float pickerWidth = width;
			float pickerHeight = height - colorHeight;

			// Box is anchored pickerRightMargin (scaled) from the right edge and four
			// dialog-button heights from the top.
			Vector2 topLeftCorner = new Vector2(Screen.width - width - pickerRightMargin * UIUtils.GUIScale, UIUtils.dialogButtonHeight * 4);
			controlsBoxRect = new Rect(topLeftCorner.x, topLeftCorner.y, width, height);

			pickerTextureRect = new Rect(controlsBoxRect.x, controlsBoxRect.y + colorHeight, pickerWidth, pickerHeight);
			Rect colorTextureRect = new Rect(controlsBoxRect.x, controlsBoxRect.y, colorWidth, colorHeight);

			GUIStyle boxStyle = new GUIStyle(UIUtils.BoxStyle);
			boxStyle.normal.background = controlsBoxTexture;
			GUI.Box(controlsBoxRect, string.Empty, boxStyle);

			GUIStyle colorStyle = new GUIStyle();
			colorStyle.normal.background = pickedColorTexture;

			GUI.Box(colorTextureRect, pickedColorTexture, colorStyle);

			// Recent swatches follow the current one to the right; tapping one reports that color
			// without changing pickedColor.
			for (int i = 0; i < pickedColorsTextures.Count; i++) {
				GUIStyle pickedColorStyle = new GUIStyle();
				pickedColorStyle.normal.background = pickedColorsTextures[i].texture;
				Rect pickedColorRect = new Rect(colorTextureRect.x + (i + 1) * colorWidth, colorTextureRect.y, colorTextureRect.width, colorTextureRect.height);
				GUI.Box(pickedColorRect, pickedColorsTextures[i].texture, pickedColorStyle);
				if (GUI.Button(pickedColorRect, string.Empty, UIUtils.InvisibleButtonStyle)) {
					if (ColorPickedEvent != null) {
						ColorPickedEvent(pickedColorsTextures[i].color, this);
					}
				}
			}

			Color color;
			// pickedColor and its swatch texture change only when the picker reports a change.
			bool changed = ColorPicker.PickColor(pickerTextureRect, colorPickerTexture, out color);
			if (changed) {
				pickedColor = color;
				PaintUtils.Paint(pickedColorTexture, pickedColor);
			}

			// Close button sits at the box's top-right corner, offset by 1.33 swatch sizes so it
			// overhangs the edge.
			float width2 = 1.33f;
			float x = colorWidth * width2;
			float height2 = colorTextureRect.height * width2;

			Rect closeButtonRect;
			if (UIUtils.CloseButton(controlsBoxRect.xMax - x + UIUtils.dialogMargin, controlsBoxRect.y - height2 / 2 - UIUtils.dialogMargin, out closeButtonRect)) {
				// Destroys only this component, which runs OnDestroy and clears the static rect.
				DestroyImmediate(this);
			}

		} catch (Exception e) {
			Debug.Log(e);
		}
	}

	public bool IsInsidePickerTextureRect(Vector2 point) {
		// Touch y counts up from the bottom while GUI rects count down from the top, so the point
		// is flipped before the test.
		Vector2 p = new Vector2(point.x, Screen.height - point.y);
		bool contains = pickerTextureRect.Contains(p);
		return contains;
	}

	public static bool handleEventAtScreenPoint(Vector2 point) {
		Vector2 p = new Vector2(point.x, Screen.height - point.y);
		bool contains = ColorPickerScript.controlsBoxRect.Contains(p);
		return contains;
	}

}

/// <summary>
/// Indices of the other vertices that share the owning vertex's position in AnimalSculptor.
/// </summary>
public class VertexConnection {

	public List<int> connections = new List<int>();

}
