/*
 * Advances the age, growth and pregnancy of saved horses in step with real elapsed time, and runs
 * births as they come due. Update checks each frame whether the growth interval has passed or the
 * time-machine clock was tapped, stamps the time, and starts ApplyGrowthCoroutine. The coroutine
 * spreads per-animal work over many frames, publishing birth progress through birthProgress, which
 * OnGUI draws as a full-screen overlay. OnGUI also draws the time-scale settings panel and places
 * the clock in front of the camera. The static controlsBoxRect and settingsEnabled let
 * handleEventAtScreenPoint tell callers whether a touch falls on that panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class GrowthManagerScript : MonoBehaviour
{
    /// <summary>
    /// Number of game years over which growth rises from GrowthManager.MINIMUM_GROWTH to
    /// MAXIMUM_GROWTH in GrowthFromAgeYears; the settings panel also shows it as 24 months.
    /// </summary>
    const float GROW_UP_YEARS = 2;
    /// <summary>
    /// Caps a horse's age at 10 years, and Update reuses the same value as a 10-second wait after
    /// level load before growth is applied.
    /// </summary>
    const float MAX_AGE = 10.0f;

    /// <summary>
    /// Bounds of the time-scale slider; the maximum also feeds ApplyGrowthIntervalMinutes.
    /// </summary>
    const float minimumTimeScale = 1;
    const float maximumTimeScale = 1000;

    /// <summary>
    /// Screen rectangle of the settings panel, or an empty Rect when hidden, so
    /// handleEventAtScreenPoint matches nothing; it is static, so OnDestroy clears it.
    /// </summary>
    public static Rect controlsBoxRect = new Rect();
    public static bool controlsEnabled = false;
    public static bool settingsEnabled = false;

    bool firstRun = true;

    bool applyingGrowth = false;
    /// <summary>
    /// Birth progress in percent, 0 to 100; any value above 0 makes OnGUI draw the birth overlay
    /// and hide the other panels.
    /// </summary>
    int birthProgress = 0;

    string mareGivingBirthName = null;
    ProgressBar progressBar = null;

    Transform clock;

    protected AudioSource audioSource;
    /// <summary>
    /// Music clip names read per scene in Start; Update plays entry 1 while speeding up and entry 2
    /// during a birth.
    /// </summary>
    protected List<string> audioClipNames;

    private float ApplyGrowthIntervalMinutes
    {
        get
        {
            // Higher time scales apply growth more often. For example, scale 1 gives 1000, clamped
            // to 30 minutes; scale 100 gives 10 minutes; scale 1000 gives 1, clamped to 5 minutes.
            return Mathf.Clamp(maximumTimeScale / TimeScaleSettings.timeScale, 5.0f, 30.0f);
        }
    }

    public bool ApplyingGrowth
    {
        get
        {
            return applyingGrowth;
        }
    }

    public bool BirthInProgress
    {
        get
        {
            return birthProgress > 0;
        }
    }

    public BreedingTimeScaleSettings TimeScaleSettings
    {
        get
        {
            return Settings.BreedingTimeScaleSettings;
        }
    }

    private float YearsFromSeconds(float seconds)
    {
        // Uses a 365-day year of 31,536,000 seconds.
        return seconds / (365.0f * 24.0f * 60.0f * 60.0f);
    }

    void Start()
    {
        useGUILayout = false;
        
        // On first use the timestamp is still DateTime.MinValue, so it is seeded with now;
        // otherwise the first elapsed span would reach back to year 1.
        if (TimeScaleSettings.lastTimeGrowthApplied == DateTime.MinValue)
        {
            TimeScaleSettings.lastTimeGrowthApplied = DateTime.Now;
            TimeScaleSettings.Save();
        }

        var clockGameObject = GameObject.FindGameObjectWithTag("Clock");
        if(clockGameObject != null)
        {
            clock = clockGameObject.transform;
        }

        progressBar = new ProgressBar();
        progressBar.progressBarEmpty = (Texture2D)Resources.Load(Paths.BuiltInGUITexturePath("BreedingProgressBarEmpty"));
        progressBar.progressBarFull = (Texture2D)Resources.Load(Paths.BuiltInGUITexturePath("BreedingProgressBarFull"));
        progressBar.fullProgress = 100;

        // Reuses the main camera's AudioSource or adds one, so music plays at the listener.
        audioSource = Camera.main.gameObject.GetComponent<AudioSource>();
        if (audioSource == null)
        {
            audioSource = Camera.main.gameObject.AddComponent<AudioSource>();
        }

        if (audioSource == null)
        {
            Debug.Log("Audio source for background sound is null");
        }
        else
        {
            audioSource.bypassEffects = true;
            audioSource.bypassListenerEffects = true;
            audioSource.bypassReverbZones = true;
        }

        // The clip list file is named after the active scene. If reading fails, the list is left
        // empty, and Update then skips music.
        var audioClipNamesFilePath = Paths.BuiltInTerrainSoundsPath + "/Music/" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        try
        {
            audioClipNames = BuiltInSpritePackages.ReadListAtPath(audioClipNamesFilePath);
        }
        catch(Exception exc)
        {
            Debug.Log(exc);
            audioClipNames = new List<string>();
        }

        Debug.Log("audioClipNames: " + audioClipNames.Count);
    }

    void OnDestroy()
    {
        try
        {
            // The static rect outlives this object, so it is cleared to stop
            // handleEventAtScreenPoint matching a stale panel after the scene is gone.
            controlsBoxRect = new Rect();
            StopAllCoroutines();
        }
        catch (Exception exc)
        {
            Debug.Log(exc);
        }
    }

    void Update()
    {
        try
        {
            // Waits 10 seconds after level load, using the MAX_AGE value, before any growth work
            // starts.
            if (Time.timeSinceLevelLoad < MAX_AGE)
            {
                return;
            }

            if (TimeScaleSettings.lastTimeGrowthApplied == DateTime.MinValue)
            {
                return;
            }

            bool speedUp = false;

            // A tap on the time-machine clock forces an immediate pass with a fixed month of game
            // time; see ApplyGrowthCoroutine.
            if(clock != null && clock.gameObject.GetComponent<BreedingClockScript>().ClockTouched)
            {
                speedUp = true;
            }

            TimeSpan ts = DateTime.Now.Subtract(TimeScaleSettings.lastTimeGrowthApplied);
            // firstRun makes the first eligible frame apply growth whatever the interval, so time
            // spent away from the game is applied at once.
            if (firstRun || speedUp || ts.TotalMinutes > ApplyGrowthIntervalMinutes)
            {
                // Only one coroutine runs at a time; triggers that arrive while one is running are
                // dropped, not queued.
                if (!applyingGrowth)
                {
                    firstRun = false;

                    // The timestamp is saved before the coroutine starts, so the span in ts is
                    // used once even if the pass does not finish.
                    TimeScaleSettings.lastTimeGrowthApplied = DateTime.Now;
                    TimeScaleSettings.Save();

                    applyingGrowth = true;
                    float elapsedGameLifeSeconds = (float)ts.TotalSeconds;

                    StartCoroutine(ApplyGrowthCoroutine(elapsedGameLifeSeconds, speedUp));
                }
            }

            // Music starts only when nothing is already playing, so a clip already running is not
            // restarted each frame.
            if (speedUp || birthProgress > 0)
            {
                if (audioClipNames != null && audioClipNames.Count > 0 && !audioSource.isPlaying)
                {
                    try
                    {
                        // Entry 1 is used while speeding up, and entry 2 otherwise, which here
                        // means a birth is in progress. A list shorter than the chosen index
                        // throws, and the inner catch logs it.
                        int audioClipIndex = speedUp ? 1 : 2;
                        AudioClip audioClip = (AudioClip)Resources.Load(Paths.BuiltInTerrainSoundsPath + "/Music/" + audioClipNames[audioClipIndex]);
                        audioSource.clip = audioClip;
                        // Volume is a quarter of the user's music volume setting.
                        audioSource.volume = 0.25f * Settings.AppSettings.MusicSoundVolume;
                        audioSource.Play();
                    }
                    catch (Exception exc)
                    {
                        Debug.Log(exc);
                    }
                }
            }
        }
        catch (Exception exc)
        {
            Debug.Log(exc);
            ErrorReporter.ReportErrorAsync("Base", "GrowthManagerScript", "Update", exc.ToString(), string.Empty);
        }
    }

    void OnGUI()
    {
        try
        {
            // During a birth the controls and settings are forced off every frame, and a centred
            // progress ring with the mare's name and percentage is drawn.
            if (birthProgress > 0)
            {
                controlsEnabled = false;
                settingsEnabled = false;

                var birthInfoBoxWidth = 0.8f * Screen.width;
                var birthInfoBoxHeight = 0.8f * Screen.height;
                controlsBoxRect = new Rect(0.1f * Screen.width, 0.1f * Screen.height, birthInfoBoxWidth, birthInfoBoxHeight);

                var labelX = controlsBoxRect.x;
                var labelY = controlsBoxRect.y + 0.1f * Screen.height;
                var progressBarSize = 0.4f * Screen.height;

                // The bar is a square 40% of the screen height on a side, centred;
                // progressBar.fullProgress of 100 matches the percent scale of birthProgress.
                progressBar.Draw(new Rect((Screen.width - progressBarSize)/2, (Screen.height - progressBarSize) / 2, progressBarSize, progressBarSize), birthProgress);
                GUI.Label(new Rect(labelX, labelY, birthInfoBoxWidth, UIUtils.dialogButtonHeight), string.Format(TextManager.GetText("{0} is giving birth"), mareGivingBirthName), UIUtils.LabelStyleCenteredWhite);
                GUI.Label(new Rect(labelX, Screen.height / 2 - UIUtils.dialogButtonHeight / 2, birthInfoBoxWidth, UIUtils.dialogButtonHeight), birthProgress.ToString() + "%", UIUtils.LabelStyleCenteredWhite);
            }

            var closeButtonSize = 18 * UIUtils.GUIScale;
            var breedingUIScale = 18.0f * UIUtils.GUIScale;
            var breedingDescriptionWidth = UIUtils.dialogButtonWidth * 3;
            var breedingDescriptionHeight = UIUtils.dialogButtonHeight * 4.5f;

            // The settings panel shows the time scale slider and a table that converts pregnancy
            // and grow-up durations from game time to real time at the current scale.
            if (settingsEnabled)
            {
                var themeStyle = new GUIStyle(UIUtils.LabelStyleCenteredWhite);
                themeStyle.normal.textColor = new Color(1, 0, 1);

                var titleStyle = new GUIStyle(themeStyle);
                titleStyle.normal.textColor = new Color(0, 0.4f, 0.8f);

                controlsBoxRect = new Rect(0.03f * Screen.width, 0.03f * Screen.height, breedingDescriptionWidth, breedingDescriptionHeight);
                GUI.Box(controlsBoxRect, string.Empty, UIUtils.BoxStyle);

                var labelY = controlsBoxRect.y + UIUtils.dialogMargin;

                GUI.Label(new Rect(controlsBoxRect.x + UIUtils.dialogMargin, labelY, breedingDescriptionWidth - UIUtils.dialogMargin * 2, UIUtils.dialogButtonHeight), String.Format(TextManager.GetText("Time Scale: {0:0}"), TimeScaleSettings.timeScale), titleStyle);

                labelY += UIUtils.dialogButtonHeight * 0.8f;

                // The slider is drawn under a scaling matrix, so its rectangle is divided by
                // GUIScale to land at the same screen position as the unscaled labels around it.
                GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one * UIUtils.GUIScale);
                float newTimeScale = GUI.HorizontalSlider(new Rect((controlsBoxRect.x + (4.0f * UIUtils.dialogMargin)) / UIUtils.GUIScale, labelY / UIUtils.GUIScale, (breedingDescriptionWidth - (8.0f * UIUtils.dialogMargin)) / UIUtils.GUIScale, UIUtils.dialogButtonHeight / UIUtils.GUIScale), TimeScaleSettings.timeScale, minimumTimeScale, maximumTimeScale);
                // A change counts only if it exceeds 1, so small slider jitter does not write the
                // settings on every GUI event.
                if(Mathf.Abs(newTimeScale - TimeScaleSettings.timeScale) > 1.0f)
                {
                    TimeScaleSettings.timeScale = newTimeScale;
                    TimeScaleSettings.Save();
                }

                // Restores the identity scale so the labels that follow use plain screen
                // coordinates.
                GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);

                labelY += UIUtils.dialogButtonHeight * 0.4f;

                GUI.Label(new Rect(controlsBoxRect.x + breedingDescriptionWidth / 3 + UIUtils.dialogMargin, labelY, breedingDescriptionWidth / 3 - 4 * UIUtils.dialogMargin, UIUtils.dialogButtonHeight), "Real Life", titleStyle);
                GUI.Label(new Rect(controlsBoxRect.x + 2 * breedingDescriptionWidth / 3 + 2 * UIUtils.dialogMargin, labelY, breedingDescriptionWidth / 3 - 4 * UIUtils.dialogMargin, UIUtils.dialogButtonHeight), "Time in Game", themeStyle);

                labelY += UIUtils.dialogButtonHeight * 0.7f;
                GUI.Label(new Rect(controlsBoxRect.x + UIUtils.dialogMargin, labelY, breedingDescriptionWidth / 3 - 4 * UIUtils.dialogMargin, UIUtils.dialogButtonHeight), "Pregnancy", themeStyle);
                // 10.88 months is the game-time pregnancy length shown; the next column converts
                // it with the current time scale.
                GUI.Label(new Rect(controlsBoxRect.x + breedingDescriptionWidth / 3 + UIUtils.dialogMargin, labelY, breedingDescriptionWidth / 3 - 4 * UIUtils.dialogMargin, UIUtils.dialogButtonHeight), DateUtils.YMDStringFromMonths(10.88f), titleStyle);
                GUI.Label(new Rect(controlsBoxRect.x + 2 * breedingDescriptionWidth / 3 + 2 * UIUtils.dialogMargin, labelY, breedingDescriptionWidth / 3 - 4 * UIUtils.dialogMargin, UIUtils.dialogButtonHeight), DateUtils.YMDStringFromMonths(TimeScaleSettings.RealMonthsFromGameMonths(10.88f)), themeStyle);

                labelY += UIUtils.dialogButtonHeight * 0.7f;
                GUI.Label(new Rect(controlsBoxRect.x + UIUtils.dialogMargin, labelY, breedingDescriptionWidth / 3 - 4 * UIUtils.dialogMargin, UIUtils.dialogButtonHeight), "Grow Up", themeStyle);
                GUI.Label(new Rect(controlsBoxRect.x + breedingDescriptionWidth / 3 + UIUtils.dialogMargin, labelY, breedingDescriptionWidth / 3 - 4 * UIUtils.dialogMargin, UIUtils.dialogButtonHeight), DateUtils.YMDStringFromMonths(GROW_UP_YEARS * 12), titleStyle);
                GUI.Label(new Rect(controlsBoxRect.x + 2 * breedingDescriptionWidth / 3 + 2 * UIUtils.dialogMargin, labelY, breedingDescriptionWidth / 3 - 4 * UIUtils.dialogMargin, UIUtils.dialogButtonHeight), DateUtils.YMDStringFromMonths(TimeScaleSettings.RealMonthsFromGameMonths(GROW_UP_YEARS * 12)), themeStyle);

                labelY += UIUtils.dialogButtonHeight * 0.8f;
                GUI.Label(new Rect(controlsBoxRect.x + UIUtils.dialogMargin, labelY, breedingDescriptionWidth - UIUtils.dialogMargin * 2, UIUtils.dialogButtonHeight), "Tap the time machine clock to instantly speed up time", titleStyle);
            }
            else
            {
                // Clearing the rect when the panel is hidden makes handleEventAtScreenPoint report
                // no hit.
                controlsBoxRect = new Rect();
            }

            if (controlsEnabled)
            {
                if(clock != null)
                {
                    // Keeps the clock 2.1 units ahead of the camera, shifted right and up, turned
                    // 15 degrees about the vertical axis from the camera's heading.
                    Vector3 pos = Camera.main.transform.forward * 2.1f + Camera.main.transform.right * 0.45f + Camera.main.transform.up * 0.3f;
                    clock.position = Camera.main.transform.position + pos;
                    clock.rotation = Quaternion.Euler(0.0f, Camera.main.transform.rotation.eulerAngles.y + 15, 0.0f);
                }

                Rect newCloseButtonRect;
                // Places the close button just past the right edge of the settings panel, near its
                // top.
                if (UIUtils.CloseButton(0.03f * Screen.width + breedingDescriptionWidth + closeButtonSize, 0.03f * Screen.height - (0.5f * breedingUIScale), out newCloseButtonRect))
                {
                    controlsEnabled = false;
                    settingsEnabled = false;
                }
            }
            else
            {
                // When the controls are off, the clock is parked 1000 units below the scene rather
                // than disabled.
                if(clock != null)
                    clock.position = new Vector3(0, -1000.0f, 0);
            }
            

        }
        catch (Exception exc)
        {
            Debug.Log(exc);
        }
    }

    IEnumerator ApplyGrowthCoroutine(float totalRealLifeSeconds, bool speedUp)
    {
        // Real elapsed seconds are turned into game seconds using the current time scale.
        float gameSeconds = TimeScaleSettings.GameSecondsFromRealSeconds(totalRealLifeSeconds);
        
        if(speedUp)
        {
            // A clock tap ignores elapsed time and applies 30.25 days of game time: 2,613,600
            // seconds, about 0.083 years or 0.99 months.
            gameSeconds = 30.25f * 24.0f * 60 * 60;
        }

        var allAnimalNames = SpritePackages.AnimalNames;

        // Yields spread the pass across frames; normal passes wait an extra frame, plus five per
        // animal, while clock-tap passes move faster.
        yield return null;

        if (!speedUp)
        {
            yield return null;
        }

        var gameYears = YearsFromSeconds(gameSeconds);
        var gameMonths = gameYears * 12;

        for (int index = 0; index < allAnimalNames.Count; index++)
        {
            String animalName = allAnimalNames[index];
            if (String.IsNullOrEmpty(animalName))
            {
                continue;
            }

            if (!speedUp)
            {
                for (int i = 0; i < 5; i++)
                {
                    yield return null;
                }
            }

            // Every animal gets at least one frame of its own, even on the faster clock-tap pass.
            yield return null;

            bool save = false;;
            float previousGrowth = 0;
            Pedigree pedigree = null;

            Pedigree foalPedigree = null;
            float pregnancyAddedProgress = 0;
            bool endOfPregnancy = false;

            try
            {
                pedigree = SpritePackages.LoadAnimalPedigree(animalName);
            }
            catch (Exception exc)
            {
                Debug.Log(exc);
                ErrorReporter.ReportErrorAsync("Base", "GrowthManagerScript", "ApplyGrowthCoroutine", exc.ToString(), string.Empty);
            }

            // Animals whose pedigree fails to load are skipped without stopping the pass.
            if (pedigree == null)
            {
                continue;
            }

            previousGrowth = pedigree.growth;

            // Only horses age, grow or carry pregnancies here; other animal types are loaded but
            // neither changed nor saved.
            if (pedigree.animalType == AnimalTypes.Horse)
            {
                try
                {
                    // Horses that are fully grown and already at the age cap are left unchanged.
                    // Otherwise age rises by the game years, is capped at 10, and growth is
                    // recomputed from the new age.
                    if ((pedigree.growth < 1.0f) ||
                        (pedigree.age < MAX_AGE))
                    {
                        save = true;
                        pedigree.age += gameYears;
                        if (pedigree.age > MAX_AGE)
                        {
                            pedigree.age = MAX_AGE;
                        }
                        pedigree.growth = GrowthFromAgeYears(pedigree.age);
                    }
                }
                catch (Exception exc)
                {
                    Debug.Log(exc);
                    ErrorReporter.ReportErrorAsync("Base", "GrowthManagerScript", "ApplyGrowthCoroutine", exc.ToString(), string.Empty);
                }

                if (pedigree.pregnancy != null)
                {
                

                    save = true;
                    // Progress is the fraction of a full pregnancy covered by this pass's game
                    // months, so a clock tap adds about 0.99 months' worth.
                    pregnancyAddedProgress = gameMonths / Pregnancy.FULL_PREGNANCY_MONTHS;

                    pedigree.pregnancy.progress01 += pregnancyAddedProgress;

                    // Reaching 1 starts the birth. Progress goes to 1%, and unused assets and
                    // garbage are freed across several frames before the foal texture is built.
                    if (pedigree.pregnancy.progress01 >= 1)
                    {
                        //pregnancy end
                        controlsEnabled = false;
                        settingsEnabled = false;
                        
                        endOfPregnancy = true;
                        mareGivingBirthName = animalName;
                        birthProgress = 1;

                        yield return null;

                        Resources.UnloadUnusedAssets();

                        yield return null;
                        yield return null;

                        GC.Collect();

                        yield return null;
                        yield return null;
                        
                        string pathToFatherCustomTexture = null;
                        string pathToMotherCustomTexture = null;

                        // Custom textures are passed only if their files exist; null tells
                        // breeding to use the built-in texture.
                        pathToFatherCustomTexture = Paths.PathToCustomAnimalPregnancyFatherTexture(animalName);
                        if (!SpritePackages.FileExists(pathToFatherCustomTexture))
                        {
                            pathToFatherCustomTexture = null;
                        }

                        pathToMotherCustomTexture = Paths.PathToCustomAnimalTexture(animalName, false);
                        if (!SpritePackages.FileExists(pathToMotherCustomTexture))
                        {
                            pathToMotherCustomTexture = null;
                        }

                        Pedigree fatherPedigree = null;
                        try
                        {
                            fatherPedigree = SpritePackages.LoadAnimalBreedingFatherPedigree(animalName);
                        }
                        catch (Exception exc)
                        {
                            Debug.Log(exc);
                            ErrorReporter.ReportErrorAsync("Base", "GrowthManagerScript", "ApplyGrowthCoroutine", exc.ToString(), string.Empty);
                        }

                        Breeding breeding = null;
                        // The seed is the current millisecond, so only 1000 seeds are possible.
                        // The two Next(100) values passed below fall in 0 to 99.
                        System.Random rnd = new System.Random(System.DateTime.Now.Millisecond);

                        birthProgress += 1;

                        yield return null;

                        try
                        {
                            // A null father pedigree or a failed mating is caught here, leaving
                            // breeding null, and the foal steps are skipped.
                            breeding = Breeding.MateCoupleRandomized(pedigree.animalType, fatherPedigree.animalBreed, pathToFatherCustomTexture, fatherPedigree.textureNumber, pedigree.animalBreed, pathToMotherCustomTexture, pedigree.textureNumber, rnd.Next(100), rnd.Next(100));
                        }
                        catch (Exception exc)
                        {
                            Debug.Log(exc);
                            ErrorReporter.ReportErrorAsync("Base", "GrowthManagerScript", "ApplyGrowthCoroutine", exc.ToString(), string.Empty);
                        }

                        if (breeding != null)
                        {
                            bool doingProcessing = true;
                            // DoProcessing runs one step per frame, writing its own progress into
                            // birthProgress, until it returns false or throws.
                            while(doingProcessing)
                            {
                                try
                                {
                                    doingProcessing = breeding.DoProcessing(out birthProgress);
                                }
                                catch (Exception exc)
                                {
                                    Debug.Log(exc);
                                    doingProcessing = false;
                                    ErrorReporter.ReportErrorAsync("Base", "GrowthManagerScript", "ApplyGrowthCoroutine", exc.ToString(), string.Empty);
                                }

                                yield return null;
                            }

                            try
                            {
                                pedigree.pregnancy = null;

                                // Gender is a coin flip, and the foal starts with the growth of a
                                // one-hour-old horse (1/8760 of a year).
                                foalPedigree = AnimalFactory.CreateChildAnimal(breeding.AnimalType, breeding.ChildAnimalBreed, UnityEngine.Random.value > 0.5f ? Gender.Male : Gender.Female, breeding.ChildTexture.EncodeToPNG(), breeding.ChildTextureNumber, breeding.ChildAnimalName, GrowthFromAgeYears(1.0f / (365.0f * 24.0f)), fatherPedigree, pedigree);
                                Debug.Log("Foal pedigree = " + foalPedigree);
                            }
                            catch (Exception exc)
                            {
                                Debug.Log(exc);
                                ErrorReporter.ReportErrorAsync("Base", "GrowthManagerScript", "ApplyGrowthCoroutine", exc.ToString(), string.Empty);
                            }

                            birthProgress = 95;
                            yield return null;

                            try
                            {
                                List<string> meshNames = new List<string>();
                                meshNames.Add("Horse");

                                foreach (var meshName in meshNames)
                                {
                                    string pathToCustomMesh = Paths.PathToCustomAnimalMesh(animalName, meshName);
                                    // The foal gets the father's custom mesh when it took the
                                    // father's breed and custom breed; otherwise it gets the
                                    // mother's, if that file exists.
                                    if(breeding.ChildAnimalBreed == fatherPedigree.animalBreed && string.Equals(foalPedigree.customAnimalBreed, fatherPedigree.customAnimalBreed))
                                    {
                                        pathToCustomMesh = Paths.PathToCustomAnimalPregnancyFatherMesh(animalName, meshName);
                                    }
                                    if(SpritePackages.FileExists(pathToCustomMesh))
                                    {
                                        byte[] customMeshDiffBytes = File.ReadAllBytes(pathToCustomMesh);
                                        File.WriteAllBytes(Paths.PathToCustomAnimalMesh(breeding.ChildAnimalName, meshName), customMeshDiffBytes);
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                Debug.Log(exc);
                                ErrorReporter.ReportErrorAsync("Base", "GrowthManagerScript", "ApplyGrowthCoroutine", exc.ToString(), string.Empty);
                            }
                        }

                        try
                        {
                            // The pregnancy folder is removed whether or not the foal was created.
                            AnimalFactory.RemovePregnancyFolder(animalName);
                        }
                        catch (Exception exc)
                        {
                            Debug.Log(exc);
                            ErrorReporter.ReportErrorAsync("Base", "GrowthManagerScript", "ApplyGrowthCoroutine", exc.ToString(), string.Empty);
                        }

                        birthProgress = 97;
                        yield return null;

                        try
                        {
                            // The foal is added to the scene where the mare is recorded.
                            String mareSceneName = SpritePackages.FindSceneWhereAnimalIs(animalName);
                            Debug.Log("mareSceneName = " + mareSceneName + ", foalPedigree = " + foalPedigree);
                            Debug.Log("foalPedigree.name = " + foalPedigree.name);
                            SpritePackages.AddAnimalToScene(foalPedigree.name, mareSceneName);
                        }
                        catch (Exception exc)
                        {
                            Debug.Log(exc);
                            ErrorReporter.ReportErrorAsync("Base", "GrowthManagerScript", "ApplyGrowthCoroutine", exc.ToString(), string.Empty);
                        }

                        // Progress reaches 100 here and stays until the end of this animal's turn,
                        // so the overlay shows completion for at least one frame.
                        birthProgress = 99;
                        pedigree.pregnancy = null;
                        birthProgress += 1;

                        yield return null;

                        try
                        {
                            if (breeding != null)
                            {
                                if (breeding.ChildTexture != null)
                                {
                                    // The foal texture was already encoded to PNG for the
                                    // pedigree, so the in-memory texture is destroyed.
                                    Destroy(breeding.ChildTexture);
                                }
                                breeding = null;
                            }
                        }
                        catch (Exception exc)
                        {
                            Debug.Log(exc);
                            ErrorReporter.ReportErrorAsync("Base", "GrowthManagerScript", "ApplyGrowthCoroutine", exc.ToString(), string.Empty);
                        }
                    }
                }

                // The pedigree is saved only when age, growth or pregnancy changed. A live herd
                // object, if any, then gets the new pedigree and is regrown to match.
                if (save)
                {
                    try
                    {
                        Debug.Log("Saving animal pedigree " + pedigree);
                        SpritePackages.SaveAnimalPedigree(pedigree, animalName);

                        GameObject animalGameObject = HerdFactory.GetHerdAnimalGameObject(animalName);
                        if (animalGameObject != null)
                        {
                            animalGameObject.GetComponent<AnimalInfoComponent>().pedigree = pedigree;

                            GrowthManager.GrowAnimalGameObject(animalGameObject, previousGrowth, pedigree.growth, false, false);

                            if(endOfPregnancy)
                            {
                                // After a birth the object is regrown with the third flag set, and
                                // the returned object replaces the old reference.
                                animalGameObject = GrowthManager.GrowAnimalGameObject(animalGameObject, previousGrowth, pedigree.growth, true, false);
                            }
                            else
                            {
                                if(pregnancyAddedProgress > 0)
                                {
                                    // Pregnancy visuals are updated by the progress added in this
                                    // pass only.
                                    AnimalFactory.LoadAndApplyPregnancy(pedigree.animalType, pedigree.animalBreed, animalGameObject, pregnancyAddedProgress);
                                }
                            }

                            if(foalPedigree != null)
                            {
                                try
                                {
                                    // Components on this manager's own GameObject may handle
                                    // OnFoalBorn; having no receiver is allowed.
                                    SendMessage("OnFoalBorn", foalPedigree, SendMessageOptions.DontRequireReceiver);
                                }
                                catch (Exception exc)
                                {
                                    Debug.Log(exc);
                                    ErrorReporter.ReportErrorAsync("Base", "GrowthManagerScript", "ApplyGrowthCoroutine", exc.ToString(), string.Empty);
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        Debug.Log(exc);
                        ErrorReporter.ReportErrorAsync("Base", "GrowthManagerScript", "ApplyGrowthCoroutine", exc.ToString(), string.Empty);
                    }
                }
            }

            yield return null;

            // Clears the birth overlay after each animal so it shows only while that animal's
            // birth runs.
            birthProgress = 0;
            mareGivingBirthName = null;
        }
        
        birthProgress = 0;
        mareGivingBirthName = null;
        // Clearing the flag lets Update start the next pass.
        applyingGrowth = false;

        yield return null;
    }

    float GrowthFromAgeYears(float ageYears)
    {
        // Growth rises linearly from MINIMUM_GROWTH at age 0 to MAXIMUM_GROWTH at 2 years and is
        // clamped to 0..1. For example, age 1 lands halfway between them.
        return Mathf.Clamp01(GrowthManager.MINIMUM_GROWTH + ageYears * (GrowthManager.MAXIMUM_GROWTH - GrowthManager.MINIMUM_GROWTH) / GROW_UP_YEARS);
    }

    /// <summary>
    /// Returns true only while the settings panel is shown and the point lies inside it, so callers
    /// can ignore touches meant for the panel.
    /// </summary>
    static public bool handleEventAtScreenPoint(Vector2 point)
    {
        if (settingsEnabled == false)
        {
            return false;
        }

        // Input positions start at the bottom-left while GUI rectangles start at the top-left, so
        // the y value is flipped before the test.
        Vector2 invertedTouchPos = new Vector2(point.x, Screen.height - point.y);
        bool result = controlsBoxRect.Contains(invertedTouchPos);
        
        return result;
    }
}
