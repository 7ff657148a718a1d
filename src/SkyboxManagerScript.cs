/*
 * Lets the player set the time of day and a light-intensity multiplier, and restyles the skybox,
 * ambient light and directional light to match. Start records the scene's default lighting and
 * loads the saved hour and multiplier. It reapplies lighting only when either value differs from
 * its default. While the static controlsEnabled flag is set, OnGUI draws a top bar with two
 * sliders. Any slider change saves to Settings.SkyboxManagerSettings and reapplies lighting. Every
 * lighting adjustment scales the defaults captured in Start, so Start must run first.
 */
using UnityEngine;
using System;

public class SkyboxManagerScript : MonoBehaviour 
{ 
    /// <summary>
    /// Screen area of the control bar, read by handleEventAtScreenPoint so other input code can
    /// ignore touches on it.
    /// </summary>
    public static Rect controlsBoxRect = new Rect();
    
    public static bool controlsEnabled = false;

    /// <summary>
    /// Gets the main light by name.
    /// </summary>
    /// <value>The main light.</value>
    protected Light MainLight
    { 
        // Searches the scene on every access and throws if the "Lights/Directional light" object
        // or its Light is missing.
        get { return GameObject.Find("Lights/Directional light").GetComponent<Light>(); }
    }

    public Material MorningSkyboxMaterial;
    public Material DaySkyboxMaterial;
    public Material EveningSkyboxMaterial;
    public Material NightSkyboxMaterial;

    /// <summary>
    /// Returns skybox material for specified time.
    /// </summary>
    /// <returns>The skybox material.</returns>
    /// <param name="hour">Hours as float, e.g. 10.5 means 10:30.</param>
    public Material CurrentSkyboxMaterial(float hour)
    {
        // Night runs before 5 and from 21 on, morning 5–9, day 9–16, evening 16–21. A slot with no
        // assigned material falls back to the skybox found at Start.
        if (hour < 5)
            return NightSkyboxMaterial != null ? NightSkyboxMaterial : defaultSkyboxMaterial;

        if (hour < 9)
            return MorningSkyboxMaterial != null ? MorningSkyboxMaterial : defaultSkyboxMaterial;
    
        if (hour < 16)
            return DaySkyboxMaterial != null ? DaySkyboxMaterial : defaultSkyboxMaterial;
    
        if (hour < 21)
            return EveningSkyboxMaterial != null ? EveningSkyboxMaterial : defaultSkyboxMaterial;
        
        return NightSkyboxMaterial != null ? NightSkyboxMaterial : defaultSkyboxMaterial;      
    }
    
    /// <summary>
    /// Intensity of sky and ambient light.
    /// </summary>
    /// <returns>The sky amb light intensity multiplier.</returns>
    /// <param name="hour">Hours as float, e.g. 10.5 means 10:30.</param>
    private float Intensity(float hour)
    {
        // Falls off quadratically from 1 at 13:00; for example, hour 7 gives 1 − (6/12)² = 0.75.
        // Hours 6–13 apart from noon clamp at 0.33, as at 1:00, where 1 − 1 = 0.
        return Mathf.Clamp(1 - Mathf.Pow(Mathf.Abs(hour - 13f) / 12, 2), 0.33f, 1f);
    }

    /// <summary>Color for environment lighting.
    /// </summary>
    private Color defaultAmbientLight;

    private float defaultMainLightIntensity;

    /// <summary>
    /// Static, so the values are shared by all instances and keep the last set values until Start
    /// reloads them from settings.
    /// </summary>
    private static float hourOfDay = SkyboxManagerSettings.DEFAULT_HOUR;
    private static float lightIntensityMultiplier = SkyboxManagerSettings.DEFAULT_LIGHT_INTENSITY_MULTIPLIER;

    private Material defaultSkyboxMaterial;

    // Use this for initialization
    void Start()
    {
        defaultAmbientLight = RenderSettings.ambientLight;

        defaultMainLightIntensity = MainLight.intensity;

        if (Camera.main.GetComponent<Skybox>() != null)
            defaultSkyboxMaterial = Camera.main.GetComponent<Skybox>().material;
        else
            defaultSkyboxMaterial = RenderSettings.skybox;

        hourOfDay = Settings.SkyboxManagerSettings.hourOfDay;
        lightIntensityMultiplier = Settings.SkyboxManagerSettings.lightIntensityMultiplier;

        // At the default hour and multiplier the scene's own lighting is left untouched.
        if (hourOfDay != SkyboxManagerSettings.DEFAULT_HOUR || lightIntensityMultiplier != SkyboxManagerSettings.DEFAULT_LIGHT_INTENSITY_MULTIPLIER)
        {
            ApplySkyboxMaterial(CurrentSkyboxMaterial(hourOfDay), hourOfDay);
            ApplyLights(hourOfDay);
        }
    }

    /// <summary>
    /// Clears the static control state so the next scene starts with the bar hidden and no area
    /// claimed for input.
    /// </summary>
    private void OnDispose()
    {
        controlsEnabled = false;
        controlsBoxRect = new Rect();
    }

    private void OnDestroy()
    {
        OnDispose();
    }

    private void ApplySkyboxMaterial(Material material, float hour)
    {
        // Materials without a _Tint property are skipped, leaving the current skybox as it is.
        if (!material.HasProperty("_Tint"))
        {
            Debug.Log("Skybox material does not have tint");
            return;
        }

        // Assigns a copy, so tinting below changes only that copy and never the shared material
        // asset.
        if (Camera.main.GetComponent<Skybox>() != null)
            Camera.main.GetComponent<Skybox>().material = Instantiate(material) as Material;
        else
            RenderSettings.skybox = Instantiate(material) as Material;

        float intensity = Intensity(hour);

        // The tint is always computed from the source material's color, not from the previous
        // tint, so repeated calls don't compound. Red is scaled by intensity² and green and blue
        // by intensity³; at intensity 0.75 that gives ×0.5625 and ×0.42, shifting the sky toward
        // red away from midday.
        Color newTint = new Color(material.GetColor("_Tint").r * intensity * intensity, 
            material.GetColor("_Tint").g * intensity * intensity * intensity, 
            material.GetColor("_Tint").b * intensity * intensity * intensity, 
            material.GetColor("_Tint").a);
        
        if (Camera.main.GetComponent<Skybox>() != null)
            Camera.main.GetComponent<Skybox>().material.SetColor("_Tint", newTint);
        else
            RenderSettings.skybox.SetColor("_Tint", newTint);
    }

    private void ApplyLights(float hour)
    {
        // Ambient and sun intensity are also scaled by the player's multiplier, unlike the skybox
        // tint.
        float intensity = Intensity(hour) * lightIntensityMultiplier;

        RenderSettings.ambientLight = new Color(defaultAmbientLight.r * intensity, 
            defaultAmbientLight.g * intensity, 
            defaultAmbientLight.b * intensity, 
            defaultAmbientLight.a);

        MainLight.intensity = defaultMainLightIntensity * intensity;

        // Requires an active Terrain; the light orbits that terrain's center.
        Vector3 center = Terrain.activeTerrain.transform.position + Terrain.activeTerrain.terrainData.size / 2.0f;

        float lightDistance = 2000f;
        // At 13:00 the angle is 0, putting the light at (0, 2000, 1000) from the center, straight
        // overhead and offset in z. At 6:00 the angle is about −1.35 rad, giving roughly x −1950
        // and y 445, so the light sits low on one side.
        float hourFraction = (hour - 13) / 5.2f;
        Vector3 timeOfDayMove = new Vector3(lightDistance * Mathf.Sin(hourFraction),
                                            lightDistance * Mathf.Cos(hourFraction),
                                            0.5f * lightDistance * Mathf.Cos(hourFraction));

        MainLight.gameObject.transform.position =
            center + timeOfDayMove;

        // Aims the light back at the terrain center, so its direction follows the moved position.
        MainLight.gameObject.transform.LookAt(center);
    }

    void Update()
    {
    }

    private void OnGUI()
    {
        if (!controlsEnabled)
            return;

        float topMargin = Screen.width * 0.07f;
        float elementWidth = Screen.height * 0.05f;
        
        float rectangleHeight = 0.12f;
        controlsBoxRect = new Rect(0, 0, Screen.width, Screen.height * rectangleHeight);
        GUI.Box(controlsBoxRect, string.Empty, UIUtils.BoxStyle);
        
        float y = elementWidth;
        
        // For example, hour 14 shows "2 PM" and hour 9 shows "9 AM".
        string hmm = hourOfDay > 11 ? "PM" : "AM";
        float hours = hourOfDay <= 12 ? hourOfDay : hourOfDay - 12;
        string hString = string.Format("{0:0}", hours) + " " + hmm;
        
        GUI.Label(new Rect(topMargin, y - UIUtils.dialogButtonHeight * 0.2f,
                           UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), 
            "Time of day: " + hString, UIUtils.LabelStyleBlue);

        // The sliders are drawn under a GUIScale matrix, so their rectangles are divided by
        // GUIScale to keep the same on-screen position.
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one * UIUtils.GUIScale);
        // The slider covers hours 6 to 21 and rounds to tenths, for example 9.87 → 99 → 9.9.
        float hourSlider = 0.1f * Mathf.RoundToInt(
            10 * GUI.HorizontalSlider(new Rect ((topMargin + UIUtils.dialogButtonWidth) / UIUtils.GUIScale, 
                (y - 2f * UIUtils.dialogMargin) / UIUtils.GUIScale, 
                (Screen.width * 0.55f - topMargin - UIUtils.dialogButtonWidth - 4f * UIUtils.dialogMargin) / UIUtils.GUIScale,
                UIUtils.dialogButtonHeight / UIUtils.GUIScale),
                hourOfDay,
                6, 21));

        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
        GUI.Label(new Rect(Screen.width * 0.55f, 
                           y - UIUtils.dialogButtonHeight * 0.2f,
                           UIUtils.dialogButtonWidth, UIUtils.dialogButtonHeight), 
            string.Format("Light Intensity: {0:0.0}", lightIntensityMultiplier), UIUtils.LabelStyleBlue);

        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one * UIUtils.GUIScale);
        // The multiplier ranges from 1 to 2 in steps of 0.05, for example 1.33 → 26.6 → 27 → 1.35.
        float lightIntensityMultiplierSlider = 0.05f * Mathf.RoundToInt(
            20 * GUI.HorizontalSlider(new Rect ((Screen.width * 0.55f + UIUtils.dialogButtonWidth) / UIUtils.GUIScale, 
            (y - 2f * UIUtils.dialogMargin) / UIUtils.GUIScale,
                Screen.width * 0.15f / UIUtils.GUIScale, 
                UIUtils.dialogButtonHeight / UIUtils.GUIScale), 
                lightIntensityMultiplier,
                1, 2));
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);

        // The 0.01 tolerance keeps unchanged sliders from saving and relighting on every GUI call.
        if (Math.Abs(hourSlider - hourOfDay) > 0.01f || Math.Abs(lightIntensityMultiplierSlider - lightIntensityMultiplier) > 0.01f)
        {
            hourOfDay = hourSlider;
            lightIntensityMultiplier = lightIntensityMultiplierSlider;

            Settings.SkyboxManagerSettings.hourOfDay = hourOfDay;
            Settings.SkyboxManagerSettings.lightIntensityMultiplier = lightIntensityMultiplier;
            Settings.SkyboxManagerSettings.Save();

            ApplySkyboxMaterial(CurrentSkyboxMaterial(hourOfDay), hourOfDay);
            ApplyLights(hourOfDay);
        }

        float closeButtonSize = 25;
        closeButtonSize *= UIUtils.GUIScale;
        Rect closeRect;
        if (UIUtils.CloseButton(Screen.width - UIUtils.dialogMargin * 6 - closeButtonSize, 
            (controlsBoxRect.height - closeButtonSize) / 2, out closeRect))
        {
            controlsEnabled = false;
        }
    }
    
    /// <summary>
    /// Determines whether this instance has handled the event at the screen point specified.
    /// </summary>
    /// <returns><c>true</c> if this instance has handled the event at the screen point specified; otherwise, <c>false</c>.</returns>
    /// <param name="point">OnGUI point.</param>
    public static bool handleEventAtScreenPoint(Vector2 point)
    {
        if (!controlsEnabled)
            return false;
        
        // Flips y from screen coordinates, where the origin is at the bottom, to GUI coordinates,
        // where it is at the top. On an 800-pixel-high screen a point at y 10 becomes 790, outside
        // the 96-pixel bar.
        Vector2 onGUIPoint = new Vector2(point.x, Screen.height - point.y);
        bool handled = controlsBoxRect.Contains(onGUIPoint);

        return handled;
    }

}
