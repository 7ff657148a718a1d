/*
 * Builds a foal's texture from two parent textures, spreading the work over repeated calls to
 * DoProcessing. MateCoupleRandomized turns two random numbers and the parents' breeds into
 * inheritance settings and a free "Foal N" name, then builds an instance. The caller then calls
 * DoProcessing again and again until it returns false; each call does at most one stage's work and
 * reports a progress number. The stages load the father and mother pixels and build a body-part
 * mask. They then analyse both parents into AnimalTextureInfo objects, choose a base colour,
 * grayscale map, inherited body parts and colour spots, and then either copy a parent texture or
 * paint a new one through TexturePaint. Working arrays sit in fields shared across calls and are
 * nulled once later stages no longer read them, so the stages must run in their fixed order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Breeding
{
    private string childAnimalName;
    /// <summary>
    /// Only MateCoupleRandomized writes this text, listing the breeds, texture numbers, random
    /// input and chosen parameters. The constructor leaves it null.
    /// </summary>
    public string debugInfo;
    private AnimalTypes animalType;
    private string pathToFatherTexture;
    private string pathToMotherTexture;
    private AnimalBreeds fatherBreed;
    private int fatherTextureNumber;
    private AnimalBreeds motherBreed;
    private int motherTextureNumber;
    private AnimalBreeds childAnimalBreed;

    /// <summary>
    /// The next six fields hold the inheritance settings. FixChildTextureParameters may still
    /// change spotInheritanceParameter after both parents are analysed; the others keep their
    /// constructor values.
    /// </summary>
    private TextureBaseInheritanceParameter textureBaseInheritanceParameter;
    /// <summary>
    /// Position in the descriptor list returned by Inheritance.GrayscaleMapDescriptors.
    /// ApplyChildTextureParameters uses the last entry instead when this is too large.
    /// </summary>
    private int grayscaleMapDescriptorIndex;
    private BodyPartInheritanceParameter bodyPartInheritanceParameter;
    private SpotInheritanceParameter spotInheritanceParameter;
    /// <summary>
    /// colorTolerance and pixelStep are passed unchanged to both AnimalTextureInfo analyses, and
    /// pixelStep also goes to TexturePaint.CreateAnimalTexture.
    /// </summary>
    private float colorTolerance;
    private int pixelStep;

    /// <summary>
    /// The pixel arrays below share one layout, index x + y * textureWidth. The mother texture is
    /// resized to the father's width before it is read, which keeps them aligned with the mask.
    /// </summary>
    private Color32[] fatherTexturePixels;
    private Color32[] motherTexturePixels;
    private BodyPart[] maskBodyPartPixels;
    private Color32[] grayscaleMapTexturePixels;
    /// <summary>
    /// Taken from the father's pixel count, so a square texture is expected: 1048576 pixels give
    /// 1024.
    /// </summary>
    private int textureWidth;

    /// <summary>
    /// Stays null for the two copy-texture parameters, because only the derived-texture cases of
    /// ApplyChildTextureParameters fill it.
    /// </summary>
    private List<GrayscaleMapDescriptor> grayscaleMapDescriptors;
    private GrayscaleMapDescriptor grayscaleMapDescriptor;
    private BodyPart[] fatherBodyParts;
    private BodyPart[] motherBodyParts;
    /// <summary>
    /// Collects the spots painted onto the child. Several helpers append to it in turn, and
    /// FreeMaskAndGrayscaleMapPixels sets it to null once the pixels exist.
    /// </summary>
    private List<ColorSpot> colorSpots = new List<ColorSpot>();

    private Color32[] childTexturePixels;
    private Texture2D childTexture;
    private int childTextureNumber;

    /// <summary>
    /// Passed to each AnimalTextureInfo. MateCoupleRandomized always sets it to false.
    /// </summary>
    private bool processDelayedInBackground;

    private AnimalTextureInfo fatherTextureInfo;
    private AnimalTextureInfo motherTextureInfo;

    /// <summary>
    /// Stays white when a parent texture is copied. Then its grayscale of 1 keeps CopyHeadWhiteSpot
    /// from adding anything.
    /// </summary>
    private Color mainColor = Color.white;
    /// <summary>
    /// 1 keeps the parent colour. The brighter cases set 1.1 to 1.15 and the darker cases 0.9 down
    /// to 0.85.
    /// </summary>
    private float mainColorConstantBrightenCoeff = 1;

    /// <summary>
    /// The constructor never assigns this, so it starts at the enum's default value, and
    /// DoProcessing's first branch tests for Start.
    /// </summary>
    private BreedingState breedingState;

    /// <summary>
    /// Recorded when the pixels are ready. Wait1 moves on only once two seconds have passed since
    /// this time.
    /// </summary>
    private DateTime wait1startDateTime;

    /// <summary>
    /// Set at the end of CreateChildTexturePixels and read by the CreateChildTexturePixels state on
    /// the next DoProcessing call.
    /// </summary>
    private bool childTexturePixelsCreated;

    /// <summary>
    /// Stores the settings and works out the child breed from both parent breeds. A null or empty
    /// texture path is replaced by the built-in texture path for that breed, texture number and
    /// device texture size, so the load stages get a path when one is built.
    /// </summary>
    public Breeding(string childAnimalName, AnimalTypes animalType,
        AnimalBreeds fatherBreed, int fatherTextureNumber, string pathToFatherTexture,
        AnimalBreeds motherBreed, int motherTextureNumber, string pathToMotherTexture,
        TextureBaseInheritanceParameter textureBaseInheritanceParameter,
        int grayscaleMapDescriptorIndex,
        BodyPartInheritanceParameter bodyPartInheritanceParameter,
        SpotInheritanceParameter spotInheritanceParameter,
        float colorTolerance,
        int pixelStep,
        bool processDelayedInBackground)
    {
        this.childAnimalName = childAnimalName;
        this.animalType = animalType;
        this.fatherBreed = fatherBreed;
        this.fatherTextureNumber = fatherTextureNumber;
        this.pathToFatherTexture = pathToFatherTexture;
        this.motherBreed = motherBreed;
        this.motherTextureNumber = motherTextureNumber;
        this.pathToMotherTexture = pathToMotherTexture;
        this.textureBaseInheritanceParameter = textureBaseInheritanceParameter;
        this.grayscaleMapDescriptorIndex = grayscaleMapDescriptorIndex;
        this.bodyPartInheritanceParameter = bodyPartInheritanceParameter;
        this.spotInheritanceParameter = spotInheritanceParameter;
        this.colorTolerance = colorTolerance;
        this.pixelStep = pixelStep;
        // Computed again here from the same three values, so it matches the breed
        // MateCoupleRandomized used to pick its parameters.
        childAnimalBreed = Inheritance.GetChildAnimalBreed(animalType, motherBreed, fatherBreed);
        if (string.IsNullOrEmpty(this.pathToFatherTexture))
        {
            this.pathToFatherTexture = Paths.BuiltInTexturePath(this.animalType, this.fatherBreed, this.fatherTextureNumber, AnimalFactory.DeviceTextureSize);
        }
        if (string.IsNullOrEmpty(this.pathToMotherTexture))
        {
            this.pathToMotherTexture = Paths.BuiltInTexturePath(this.animalType, this.motherBreed, this.motherTextureNumber, AnimalFactory.DeviceTextureSize);
        }
        this.processDelayedInBackground = processDelayedInBackground;
    }

    public AnimalTypes AnimalType { get { return animalType; } }

    public string ChildAnimalName { get { return childAnimalName; } }

    public AnimalBreeds ChildAnimalBreed { get { return childAnimalBreed; } }

    public Texture2D ChildTexture { get { return childTexture; } }

    public int ChildTextureNumber { get { return childTextureNumber; } }

    public bool ProcessDelayedInBackground { get { return processDelayedInBackground; } }

    /// <summary>
    /// False until both analyses exist and report DoneProcessing. It turns false again once
    /// FreeParentsTextureInfo clears both fields.
    /// </summary>
    public bool DoneProcessingParentTextures
    {
        get
        {
            if (fatherTextureInfo == null)
            {
                return false;
            }
            if (motherTextureInfo == null)
            {
                return false;
            }
            return fatherTextureInfo.DoneProcessing && motherTextureInfo.DoneProcessing;
        }
    }

    public AnimalTextureInfo FatherTextureInfo { get { return fatherTextureInfo; } }

    public AnimalTextureInfo MotherTextureInfo { get { return motherTextureInfo; } }

    public BreedingState BreedingState { get { return breedingState; } }

    /// <summary>
    /// Maps randomInt into four bands (below 40, 40 to 59, 60 to 79, 80 and up) and uses
    /// secondRandomInt inside each band to choose texture, body-part and spot parameters. The
    /// branches test the child breed against the mother first, so the mother branch wins when both
    /// parents share the child's breed. If the child breed matches neither parent, the defaults set
    /// below stay in place. Example: randomInt 65 and secondRandomInt 10, with the child of the
    /// mother's breed and a Shire father, give UseMotherTextureTypeDarkerColor,
    /// CopyFatherManeTailAndLowerFeetSpots and CopySomeFatherSpots.
    /// </summary>
    public static Breeding MateCoupleRandomized(AnimalTypes animalType,
        AnimalBreeds fatherBreed, string fatherTexturePath, int fatherTextureNumber,
        AnimalBreeds motherBreed, string motherTexturePath, int motherTextureNumber,
        int randomInt, int secondRandomInt)
    {
        AnimalBreeds childBreed = Inheritance.GetChildAnimalBreed(animalType, motherBreed, fatherBreed);
        TextureBaseInheritanceParameter textureParam = TextureBaseInheritanceParameter.UseFatherTextureTypeSameColor;
        BodyPartInheritanceParameter bodyPartParam = BodyPartInheritanceParameter.CopyFatherManeTailAndLowerFeetSpots;
        SpotInheritanceParameter spotParams = SpotInheritanceParameter.MixSomeMotherAndSomeFatherSpots;
        // Fixed values for every randomized mating: first grayscale map descriptor, colour
        // tolerance 0.09, pixel step 4.
        int grayscaleMapDescrIndex = 0;
        float colorTolerance = 0.09f;
        int pixelStep = 4;

        // Lowest band: the child takes a straight copy of the parent texture whose breed it
        // inherited, with no extra body parts or spots.
        if (randomInt < 40)
        {
            if (childBreed == motherBreed)
            {
                textureParam = TextureBaseInheritanceParameter.CopyMotherTexture;
            }
            else if (childBreed == fatherBreed)
            {
                textureParam = TextureBaseInheritanceParameter.CopyFatherTexture;
            }

            bodyPartParam = BodyPartInheritanceParameter.DonNotCopyBodyParts;
            spotParams = SpotInheritanceParameter.DoNotCopySpots;
        }
        else if (randomInt < 60)
        {
            // Band 40 to 59: base texture, mane, tail, lower feet and spots all come from the
            // same-breed parent. secondRandomInt up to 50 darkens the colour and above 50
            // brightens it; below 25 or above 75 only some spots are kept.
            if (childBreed == motherBreed)
            {
                textureParam = secondRandomInt <= 50 ? TextureBaseInheritanceParameter.UseMotherTextureTypeDarkerColor : TextureBaseInheritanceParameter.UseMotherTextureTypeBrighterColor;
                bodyPartParam = BodyPartInheritanceParameter.CopyMotherManeTailAndLowerFeetSpots;

                spotParams = SpotInheritanceParameter.CopyAllMotherSpots;
                // Example: secondRandomInt 80 takes the brighter colour and, being above 75, only
                // some of the mother's spots.
                if ((secondRandomInt < 25) || (secondRandomInt > 75))
                {
                    spotParams = SpotInheritanceParameter.CopySomeMotherSpots;
                }
            }
            else if (childBreed == fatherBreed)
            {
                textureParam = secondRandomInt <= 50 ? TextureBaseInheritanceParameter.UseFatherTextureTypeDarkerColor : TextureBaseInheritanceParameter.UseFatherTextureTypeBrighterColor;
                bodyPartParam = BodyPartInheritanceParameter.CopyFatherManeTailAndLowerFeetSpots;

                spotParams = SpotInheritanceParameter.CopyAllFatherSpots;
                if ((secondRandomInt < 25) || (secondRandomInt > 75))
                {
                    spotParams = SpotInheritanceParameter.CopySomeFatherSpots;
                }
            }
        }
        else if (randomInt < 80)
        {
            // Band 60 to 79: the base texture comes from the same-breed parent, keeping its colour
            // unless secondRandomInt is above 80 (brighter) or below 20 (darker). Mane, tail and
            // spots come from the other parent.
            if (childBreed == motherBreed)
            {
                textureParam = TextureBaseInheritanceParameter.UseMotherTextureTypeSameColor;
                if (secondRandomInt > 80)
                {
                    textureParam = TextureBaseInheritanceParameter.UseMotherTextureTypeBrighterColor;
                }
                else if (secondRandomInt < 20)
                {
                    textureParam = TextureBaseInheritanceParameter.UseMotherTextureTypeDarkerColor;
                }

                // The other parent's lower-feet spots are added only when that parent is a Shire
                // or Zebra.
                bodyPartParam = BodyPartInheritanceParameter.CopyFatherManeTail;
                if ((fatherBreed == AnimalBreeds.Shire) || (fatherBreed == AnimalBreeds.Zebra))
                {
                    bodyPartParam = BodyPartInheritanceParameter.CopyFatherManeTailAndLowerFeetSpots;
                }

                // All of the other parent's spots at 50 and above, only some below 50.
                spotParams = SpotInheritanceParameter.CopyAllFatherSpots;
                if (secondRandomInt < 50)
                {
                    spotParams = SpotInheritanceParameter.CopySomeFatherSpots;
                }
            }
            else if (childBreed == fatherBreed)
            {
                textureParam = TextureBaseInheritanceParameter.UseFatherTextureTypeSameColor;
                if (secondRandomInt > 80)
                {
                    textureParam = TextureBaseInheritanceParameter.UseFatherTextureTypeBrighterColor;
                }
                else if (secondRandomInt < 20)
                {
                    textureParam = TextureBaseInheritanceParameter.UseFatherTextureTypeDarkerColor;
                }

                bodyPartParam = BodyPartInheritanceParameter.CopyMotherManeTail;
                if ((motherBreed == AnimalBreeds.Shire) || (motherBreed == AnimalBreeds.Zebra))
                {
                    bodyPartParam = BodyPartInheritanceParameter.CopyMotherManeTailAndLowerFeetSpots;
                }

                spotParams = SpotInheritanceParameter.CopyAllMotherSpots;
                if (secondRandomInt < 50)
                {
                    spotParams = SpotInheritanceParameter.CopySomeMotherSpots;
                }
            }
        }
        else
        {
            // Top band: like the band above, except mane and tail now come from the same-breed
            // parent while the spots still come from the other one.
            if (childBreed == motherBreed)
            {
                textureParam = TextureBaseInheritanceParameter.UseMotherTextureTypeSameColor;
                if (secondRandomInt > 80)
                {
                    textureParam = TextureBaseInheritanceParameter.UseMotherTextureTypeBrighterColor;
                }
                else if (secondRandomInt < 20)
                {
                    textureParam = TextureBaseInheritanceParameter.UseMotherTextureTypeDarkerColor;
                }

                bodyPartParam = BodyPartInheritanceParameter.CopyMotherManeTail;
                if ((motherBreed == AnimalBreeds.Shire) || (motherBreed == AnimalBreeds.Zebra))
                {
                    bodyPartParam = BodyPartInheritanceParameter.CopyMotherManeTailAndLowerFeetSpots;
                }

                spotParams = SpotInheritanceParameter.CopyAllFatherSpots;
                if (secondRandomInt < 50)
                {
                    spotParams = SpotInheritanceParameter.CopySomeFatherSpots;
                }
            }
            else if (childBreed == fatherBreed)
            {
                textureParam = TextureBaseInheritanceParameter.UseFatherTextureTypeSameColor;
                if (secondRandomInt > 80)
                {
                    textureParam = TextureBaseInheritanceParameter.UseFatherTextureTypeBrighterColor;
                }
                else if (secondRandomInt < 20)
                {
                    textureParam = TextureBaseInheritanceParameter.UseFatherTextureTypeDarkerColor;
                }

                bodyPartParam = BodyPartInheritanceParameter.CopyFatherManeTail;
                if ((fatherBreed == AnimalBreeds.Shire) || (fatherBreed == AnimalBreeds.Zebra))
                {
                    bodyPartParam = BodyPartInheritanceParameter.CopyFatherManeTailAndLowerFeetSpots;
                }

                spotParams = SpotInheritanceParameter.CopyAllMotherSpots;
                if (secondRandomInt < 50)
                {
                    spotParams = SpotInheritanceParameter.CopySomeMotherSpots;
                }
            }
        }
        // Zebra rules run after the bands and override them. With two zebra parents one parent is
        // picked for both mane/tail and spots: father at 50 or below, mother above.
        if ((motherBreed == AnimalBreeds.Zebra) && (fatherBreed == AnimalBreeds.Zebra))
        {
            bodyPartParam = secondRandomInt <= 50 ? BodyPartInheritanceParameter.CopyFatherManeTail : BodyPartInheritanceParameter.CopyMotherManeTail;
            spotParams = secondRandomInt <= 50 ? SpotInheritanceParameter.CopyAllFatherSpots : SpotInheritanceParameter.CopyAllMotherSpots;
        }
        // These checks read the enum's name. With a zebra mother and a non-zebra child, any
        // body-part setting whose name lacks "Father", DonNotCopyBodyParts included, becomes the
        // father's mane and tail. The next check does the same for a zebra father, using the
        // mother.
        if ((motherBreed == AnimalBreeds.Zebra) && (childBreed != AnimalBreeds.Zebra) && (!bodyPartParam.ToString().Contains("Father")))
        {
            bodyPartParam = BodyPartInheritanceParameter.CopyFatherManeTail;
        }
        if ((fatherBreed == AnimalBreeds.Zebra) && (childBreed != AnimalBreeds.Zebra) && (!bodyPartParam.ToString().Contains("Mother")))
        {
            bodyPartParam = BodyPartInheritanceParameter.CopyMotherManeTail;
        }

        // Same fallback as the constructor. It is repeated here so the logged paths are the ones
        // actually used.
        if (string.IsNullOrEmpty(fatherTexturePath))
        {
            fatherTexturePath = Paths.BuiltInTexturePath(animalType, fatherBreed, fatherTextureNumber, AnimalFactory.DeviceTextureSize);
        }
        if (string.IsNullOrEmpty(motherTexturePath))
        {
            motherTexturePath = Paths.BuiltInTexturePath(animalType, motherBreed, motherTextureNumber, AnimalFactory.DeviceTextureSize);
        }
        Debug.Log("Texture paths = " + fatherTexturePath + " " + motherTexturePath);

        List<string> animalNames = SpritePackages.AnimalNames;
        string childName = string.Empty;

        // Finds the lowest "Foal N" with N from 1 that no name in SpritePackages.AnimalNames
        // matches exactly. If every candidate up to 999999 is taken, "Foal 999999" stays as the
        // name.
        for (int i = 1; i < 1000000; i++)
        {
            childName = "Foal "+i;
            bool found = false;
            foreach (string name in animalNames)
            {
                if (string.Equals(name, childName))
                {                    
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                break;
            }
        }
        
        Debug.Log("Child breed = " + childBreed + " name = " + childName);
        Breeding b = new Breeding(childName,
            animalType,
            fatherBreed, fatherTextureNumber, fatherTexturePath,
            motherBreed, motherTextureNumber, motherTexturePath,
            textureParam,
            grayscaleMapDescrIndex,
            bodyPartParam,
            spotParams,            
            colorTolerance,
            pixelStep,          
            false);

        // Debug text only. It does not feed back into breeding.
        b.debugInfo = "Foal "+ fatherBreed+" "+fatherTextureNumber + " "
            + motherBreed + " " + motherTextureNumber + " "
            + randomInt + " " + randomInt + " "
            + textureParam + " " + bodyPartParam + " " + spotParams;
        return b;
    }

    /// <summary>
    /// Does one step of the state machine per call. It returns true while more calls are needed and
    /// false once the state is Done. birthProgress is written on every path: 4 is the fallback,
    /// each stage writes its own value, states from CreateChildTexturePixels on report 70 or 80,
    /// and the finished call reports 90. Example: a copy-texture breeding returns true with
    /// progress 5, 10, 12, 24, 48 and then 50 for each poll while the analyses run. The last true
    /// call reports 90 as it reaches Done, and the next call returns false.
    /// </summary>
    public bool DoProcessing(out int birthProgress)
    {
        birthProgress = 4;
        
        // Start and CreateBodyPartsMask only advance the state. The mask is built in the
        // LoadFatherTexture stage, because its size depends on the father texture's width.
        if (breedingState == BreedingState.Start)
        {
            breedingState = BreedingState.CreateBodyPartsMask;
            birthProgress = 5;
            return true;
        }

        if (breedingState == BreedingState.CreateBodyPartsMask)
        {
            breedingState = BreedingState.LoadFatherTexture;
            birthProgress = 10;
            return true;
        }

        // The father pixels must be loaded first: they set textureWidth, which sizes the mask and
        // the resize of the mother texture.
        if (breedingState == BreedingState.LoadFatherTexture)
        {
            if (pathToFatherTexture != null)
            {
                Texture2D fatherTexture = AnimalFactory.LoadTexture(pathToFatherTexture, AnimalFactory.DeviceTextureSize, true, true);
                fatherTexturePixels = fatherTexture.GetPixels32();
                UnityEngine.Object.Destroy(fatherTexture);
            }

            // If the path is null, fatherTexturePixels is still null here and this line throws.
            textureWidth = (int)Mathf.Sqrt(fatherTexturePixels.Length);
            maskBodyPartPixels = CreateBodyPartsMask(textureWidth);

            // Only the pixel array is kept, so the loaded texture object is destroyed and unused
            // assets are released between steps.
            Resources.UnloadUnusedAssets();

            breedingState = BreedingState.LoadMotherTexture;
            birthProgress = 12;
            return true;
        }

        if (breedingState == BreedingState.LoadMotherTexture)
        {
            if (pathToMotherTexture != null)
            {
                Texture2D motherTexture = AnimalFactory.LoadTexture(pathToMotherTexture, AnimalFactory.DeviceTextureSize, true, true);
                // The mother texture is scaled to the father's width so that both pixel arrays
                // index the same mask positions.
                if (motherTexture.width != textureWidth)
                {
                    Texture2D originalTexture = motherTexture;
                    motherTexture = PaintUtils.ResizeTexture(originalTexture, textureWidth, textureWidth);
                    UnityEngine.Object.Destroy(originalTexture);
                }

                motherTexturePixels = motherTexture.GetPixels32();
                UnityEngine.Object.Destroy(motherTexture);
            }

            Resources.UnloadUnusedAssets();

            breedingState = BreedingState.AnalyzeFatherTexture;
            birthProgress = 24;
            return true;
        }

        if (breedingState == BreedingState.AnalyzeFatherTexture)
        {
            Debug.Log("AnalyzeFatherTexture");
            // Only the father analysis starts in this stage. The mother's waits for the next
            // state, so the two analyses never run at the same time.
            fatherTextureInfo = new AnimalTextureInfo(fatherTexturePixels, maskBodyPartPixels, this.colorTolerance, this.pixelStep, processDelayedInBackground);

            breedingState = BreedingState.AnalyzeParentTextures;
            birthProgress = 48;
            return true;
        }

        if (breedingState == BreedingState.AnalyzeParentTextures)
        {
            // The mother analysis is created once, on the first poll after the father's reports
            // done. Later polls skip this because motherTextureInfo is no longer null.
            if (fatherTextureInfo.DoneProcessing && motherTextureInfo == null)
            {
                Debug.Log("AnalyzeMotherTexture");
                motherTextureInfo = new AnimalTextureInfo(motherTexturePixels, maskBodyPartPixels, this.colorTolerance, this.pixelStep, processDelayedInBackground);
            }

            birthProgress = 50;

            // While either analysis is still running, the call returns with progress 50 and the
            // same state, so the caller keeps polling.
            if (!DoneProcessingParentTextures)
            {
                return true;
            }

            birthProgress = 54;

            // Order matters. The spot setting may be corrected before ApplyChildTextureParameters
            // fills colorSpots. The blend flag is set before the head, Appaloosa and Shire helpers
            // add their spots, so those later spots are not marked.
            FixChildTextureParameters();
            ApplyChildTextureParameters();

            BlendSpotsOnArabian();

            CopyHeadWhiteSpot();

            CopyAppaloosaBottomSpots();

            CopyShireLowerFeetSpots();

            breedingState = BreedingState.DetermineChildTextureParameters;

            // A copied parent texture was already put in childTexture by
            // ApplyChildTextureParameters, so this path skips painting and goes straight to Done.
            if (textureBaseInheritanceParameter == TextureBaseInheritanceParameter.CopyFatherTexture || textureBaseInheritanceParameter == TextureBaseInheritanceParameter.CopyMotherTexture)
            {            
                birthProgress = 90;                                   
                breedingState = BreedingState.Done;
            }
            else
            {
                // The grayscale map is loaded and the debug info saved while both parent infos
                // still exist. They are then freed, because painting only needs the arrays and
                // colorSpots already gathered. CreateChildTexturePixels runs within this same
                // call.
                PrepareChildTexture();
                SpritePackages.SaveBreedingDebugInfo(ChildAnimalName, FatherTextureInfo, MotherTextureInfo);
                FreeParentsTextureInfo();
                CreateChildTexturePixels();

                birthProgress = 60;
                breedingState = BreedingState.CreateChildTexturePixels;
            }
            return true;
        }

        // Every state after AnalyzeParentTextures reports 70 unless a later line sets 80 or 90.
        birthProgress = 70;

        if (breedingState == BreedingState.CreateChildTexturePixels)
        {
            // The flag is always true by now, because the pixels were painted in the previous
            // call. This stage frees the inputs and starts the two-second wait.
            if (childTexturePixelsCreated)
            {
                FreeMaskAndGrayscaleMapPixels();

                wait1startDateTime = DateTime.Now;
                breedingState = BreedingState.Wait1;

                return true;
            }
            else
            {
                return true;
            }
        }

        birthProgress = 80;

        if (breedingState == BreedingState.Wait1)
        {
            // The state does not change before two seconds have passed, so each poll in between
            // returns true with progress 80.
            if (DateTime.Now > wait1startDateTime.AddSeconds(2))
            {
                //// Packing texture must be in main thread

                breedingState = BreedingState.CreateChildTexture;
            }
            return true;
        }

        // The Texture2D is built here, after the wait, as the last stage.
        if (breedingState == BreedingState.CreateChildTexture)
        {
            CreateChildTexture();
            breedingState = BreedingState.Done;
            return true;
        }

        // Reached in the Done state, or any state not handled above. Returning false tells the
        // caller to stop.
        birthProgress = 90;
        return false;
    }

    /// <summary>
    /// Reads the horse mask texture that matches textureWidth and turns each pixel colour into a
    /// BodyPart through TextureAnalytics.ColorBodyPartDictionary. Colours not found in the
    /// dictionary become Unknown. The array uses x + y * width, the same layout as the parent pixel
    /// arrays.
    /// </summary>
    private BodyPart[] CreateBodyPartsMask(int textureWidth)
    {
        // The horse mask is loaded whatever animalType is.
        string maskTexturePath = Paths.BuiltInTextureMaskPath(AnimalTypes.Horse, textureWidth);
        Texture2D maskTextureLoaded = (Texture2D)Resources.Load(maskTexturePath);
        int maskTextureWidth = maskTextureLoaded.width;
        // Sized from the mask's width squared and filled row by row over its height, so a square
        // mask is expected.
        BodyPart[] maskBodyPartPixels = new BodyPart[maskTextureWidth * maskTextureWidth];
        Dictionary<Color, BodyPart> bodyPartsDictionary = TextureAnalytics.ColorBodyPartDictionary();
        for (int y = 0; y < maskTextureLoaded.height; y++)
        {
            int wy = y * maskTextureWidth;
            for (int x = 0; x < maskTextureLoaded.width; x++)
            {
                int xy = x + wy;
                Color color = maskTextureLoaded.GetPixel(x, y);                
                // The lookup uses exact Color equality, so a mask pixel whose colour differs even
                // slightly from a dictionary key maps to Unknown.
                BodyPart colorPart = !bodyPartsDictionary.ContainsKey(color) ? BodyPart.Unknown : bodyPartsDictionary[color];
                maskBodyPartPixels[xy] = colorPart;
            }
        }

        maskTextureLoaded = null;

        // Clearing the local and collecting lets the mask texture be released before the large
        // parent arrays are worked on.
        System.GC.Collect();
        Resources.UnloadUnusedAssets();

        return maskBodyPartPixels;
    }

    /// <summary>
    /// If the parents' main colours differ sharply in grayscale, spots taken from the other parent
    /// are swapped for some spots from the parent that gives the texture type, so spots of a very
    /// different colour do not end up on the new base colour.
    /// </summary>
    private void FixChildTextureParameters()
    {
        Debug.Log("FixChildTextureParameters");
        ////try to fix bad baseParameters + spotParameters building    
        Color fatherMainColor = fatherTextureInfo.MainColorAdjustedWithSecondaryColor;
        // Example: father 0.85 and mother 0.15 differ by 0.7, above 0.6, so the check applies. A
        // gap of 0.5 changes nothing.
        if (Mathf.Abs(fatherMainColor.grayscale - motherTextureInfo.MainColorAdjustedWithSecondaryColor.grayscale) > 0.6f)
        {
            // The checks search the enum names. MixSomeMotherAndSomeFatherSpots contains both
            // "Mother" and "Father", so it becomes CopySomeFatherSpots under a father texture type
            // and CopySomeMotherSpots under a mother one. The copy-texture settings contain
            // neither "FatherTextureType" nor "MotherTextureType", so they are never changed.
            if (textureBaseInheritanceParameter.ToString().Contains("FatherTextureType") && spotInheritanceParameter.ToString().Contains("Mother"))
            {
                spotInheritanceParameter = SpotInheritanceParameter.CopySomeFatherSpots;
            }

            if (textureBaseInheritanceParameter.ToString().Contains("MotherTextureType") && spotInheritanceParameter.ToString().Contains("Father"))
            {
                spotInheritanceParameter = SpotInheritanceParameter.CopySomeMotherSpots;
            }
        }
    }

    /// <summary>
    /// Turns the three inheritance settings into concrete inputs. It fills childTexture for a copy,
    /// or the main colour, brightness factor and grayscale map descriptor for a derived texture. It
    /// also sets the parent body parts taken whole and adds the spots to colorSpots.
    /// </summary>
    private void ApplyChildTextureParameters()
    {
        Debug.Log("ApplyChildTextureParameters: textureBaseInheritanceParameter");
        switch (textureBaseInheritanceParameter)
        {
            // A copy needs no grayscale map: grayscaleMapDescriptors stays null, so the descriptor
            // block below is skipped. childTextureNumber is the copied parent's number.
            case TextureBaseInheritanceParameter.CopyFatherTexture:
                {
                    childTexture = new Texture2D(textureWidth, textureWidth);
                    childTexture.SetPixels32(fatherTexturePixels);
                    this.childTextureNumber = fatherTextureNumber;
                }                
                break;

            case TextureBaseInheritanceParameter.CopyMotherTexture:                                  
                {
                    childTexture = new Texture2D(textureWidth, textureWidth);
                    childTexture.SetPixels32(motherTexturePixels);
                    this.childTextureNumber = motherTextureNumber;
                }
                break;

            // The derived cases share one pattern. The main colour is the chosen parent's main
            // colour adjusted by its secondary colour, and the grayscale maps belong to that
            // parent's breed and texture number.
            case TextureBaseInheritanceParameter.UseFatherTextureTypeSameColor:
                {
                    mainColorConstantBrightenCoeff = 1;
                    mainColor = fatherTextureInfo.MainColorAdjustedWithSecondaryColor;

                    grayscaleMapDescriptors = Inheritance.GrayscaleMapDescriptors(animalType, fatherBreed, fatherTextureNumber);
                }
                break;

            case TextureBaseInheritanceParameter.UseMotherTextureTypeSameColor:
                {
                    mainColorConstantBrightenCoeff = 1;
                    mainColor = motherTextureInfo.MainColorAdjustedWithSecondaryColor;

                    grayscaleMapDescriptors = Inheritance.GrayscaleMapDescriptors(animalType, motherBreed, motherTextureNumber);
                }
                break;

            case TextureBaseInheritanceParameter.UseFatherTextureTypeBrighterColor:
                {
                    // Random.value is in 0 to 1, so the factor falls between 1.1 and 1.15.
                    mainColorConstantBrightenCoeff = 1.1f + UnityEngine.Random.value * 0.05f;
                    mainColor = fatherTextureInfo.MainColorAdjustedWithSecondaryColor;

                    grayscaleMapDescriptors = Inheritance.GrayscaleMapDescriptors(animalType, fatherBreed, fatherTextureNumber);
                }
                break;

            case TextureBaseInheritanceParameter.UseMotherTextureTypeBrighterColor:
                {
                    mainColorConstantBrightenCoeff = 1.1f + UnityEngine.Random.value * 0.05f;
                    mainColor = motherTextureInfo.MainColorAdjustedWithSecondaryColor;

                    grayscaleMapDescriptors = Inheritance.GrayscaleMapDescriptors(animalType, motherBreed, motherTextureNumber);
                }
                break;

            case TextureBaseInheritanceParameter.UseFatherTextureTypeDarkerColor:
                {
                    // Falls between 0.85 and 0.9.
                    mainColorConstantBrightenCoeff = 0.9f - UnityEngine.Random.value * 0.05f;
                    mainColor = fatherTextureInfo.MainColorAdjustedWithSecondaryColor;

                    grayscaleMapDescriptors = Inheritance.GrayscaleMapDescriptors(animalType, fatherBreed, fatherTextureNumber);
                }
                break;

            case TextureBaseInheritanceParameter.UseMotherTextureTypeDarkerColor:
                {
                    mainColorConstantBrightenCoeff = 0.9f - UnityEngine.Random.value * 0.05f;
                    mainColor = motherTextureInfo.MainColorAdjustedWithSecondaryColor;

                    grayscaleMapDescriptors = Inheritance.GrayscaleMapDescriptors(animalType, motherBreed, motherTextureNumber);
                }
                break;
        }

        Debug.Log("ApplyChildTextureParameters: grayscaleMapDescriptor");
        if (grayscaleMapDescriptors != null)
        {
            // An index past the end of the list falls back to the last descriptor. Example: index
            // 3 with two descriptors takes entry 1.
            if (this.grayscaleMapDescriptorIndex < grayscaleMapDescriptors.Count)
            {
                grayscaleMapDescriptor = grayscaleMapDescriptors[grayscaleMapDescriptorIndex];
            }
            else
            {
                grayscaleMapDescriptor = grayscaleMapDescriptors[grayscaleMapDescriptors.Count - 1];
            }            
           
            // For a dark main colour (grayscale below 0.3), a descriptor with texture number -1 or
            // a Light map is replaced by the first Dark descriptor whose texture number is above
            // 0. If no descriptor qualifies, the current one stays.
            if(mainColor.grayscale < 0.3f)
            {
                if ((grayscaleMapDescriptor.GrayscaleMapTextureNumber == -1) || (grayscaleMapDescriptor.GrayscaleMapType == GrayscaleMapType.Light))
                {
                    foreach (GrayscaleMapDescriptor desc in grayscaleMapDescriptors)
                    {
                        if (desc.GrayscaleMapType == GrayscaleMapType.Dark)
                        {
                            if (desc.GrayscaleMapTextureNumber > 0)
                            {
                                grayscaleMapDescriptor = desc;
                                break;
                            }
                        }
                    }
                }
            }
        }

        Debug.Log("ApplyChildTextureParameters: fatherBodyParts motherBodyParts");
        // Both arrays start empty instead of null, so TexturePaint always gets an array even when
        // nothing is copied.
        fatherBodyParts = new BodyPart[] { };
        motherBodyParts = new BodyPart[] { };
        // Parts listed here are taken whole from that parent's pixels. The lower-feet settings
        // also append that parent's lower-foot spots to colorSpots.
        switch (bodyPartInheritanceParameter)
        {
            case BodyPartInheritanceParameter.DonNotCopyBodyParts:
                break;

            case BodyPartInheritanceParameter.CopyFatherManeTail:
                fatherBodyParts = new BodyPart[] { BodyPart.Mane, BodyPart.Tail };
                break;


            case BodyPartInheritanceParameter.CopyMotherManeTail:
                motherBodyParts = new BodyPart[] { BodyPart.Mane, BodyPart.Tail };
                break;

            case BodyPartInheritanceParameter.CopyFatherManeTailAndLowerFeetSpots:
                fatherBodyParts = new BodyPart[] { BodyPart.Mane, BodyPart.Tail };

                foreach (ColorSpot fatherColorSpot in fatherTextureInfo.ColorSpots)
                {
                    if ((fatherColorSpot.bodyPart == BodyPart.FrontLeftFootLower) ||
                        (fatherColorSpot.bodyPart == BodyPart.FrontRightFootLower) ||
                        (fatherColorSpot.bodyPart == BodyPart.RearLeftFootLower) ||
                        (fatherColorSpot.bodyPart == BodyPart.RearRightFootLower))
                    {
                        this.colorSpots.Add(fatherColorSpot);
                    }
                }
                break;

            case BodyPartInheritanceParameter.CopyMotherManeTailAndLowerFeetSpots:
                motherBodyParts = new BodyPart[] { BodyPart.Mane, BodyPart.Tail };

                foreach (ColorSpot motherColorSpot in motherTextureInfo.ColorSpots)
                {
                    if ((motherColorSpot.bodyPart == BodyPart.FrontLeftFootLower) ||
                        (motherColorSpot.bodyPart == BodyPart.FrontRightFootLower) ||
                        (motherColorSpot.bodyPart == BodyPart.RearLeftFootLower) ||
                        (motherColorSpot.bodyPart == BodyPart.RearRightFootLower))
                    {
                        this.colorSpots.Add(motherColorSpot);
                    }
                }

                break;
        }

        Debug.Log("ApplyChildTextureParameters: spotInheritanceParameter");
        // Chance threshold for the "some spots" settings. Each spot is kept when Random.value is
        // above it: about half the spots normally, about four in five when either parent is a
        // zebra.
        float randomColorBetweenParents = motherBreed != AnimalBreeds.Zebra && fatherBreed != AnimalBreeds.Zebra ? 0.5f : 0.2f;

        // Mane spots are left out in every case. A spot already added by the lower-feet case above
        // can be added again here, because these loops do not test Contains, unlike the helpers
        // that run after this method.
        switch (this.spotInheritanceParameter)
        {
            case SpotInheritanceParameter.CopyAllFatherSpots:
                foreach (ColorSpot fatherColorSpot in fatherTextureInfo.ColorSpots)
                {
                    if (fatherColorSpot.bodyPart != BodyPart.Mane)
                    {
                        this.colorSpots.Add(fatherColorSpot);
                    }
                }
                break;

            case SpotInheritanceParameter.CopyAllMotherSpots:
                foreach (ColorSpot motherColorSpot in motherTextureInfo.ColorSpots)
                {
                    if (motherColorSpot.bodyPart != BodyPart.Mane)
                    {
                        this.colorSpots.Add(motherColorSpot);
                    }
                }
                break;

            // Each spot gets its own random draw, so the number kept varies between runs.
            case SpotInheritanceParameter.CopySomeFatherSpots:
                foreach (ColorSpot fatherColorSpot in fatherTextureInfo.ColorSpots)
                {
                    if ((UnityEngine.Random.value > randomColorBetweenParents) && (fatherColorSpot.bodyPart != BodyPart.Mane))
                    {
                        this.colorSpots.Add(fatherColorSpot);
                    }
                }
                break;

            case SpotInheritanceParameter.CopySomeMotherSpots:
                foreach (ColorSpot motherColorSpot in motherTextureInfo.ColorSpots)
                {
                    if ((UnityEngine.Random.value > randomColorBetweenParents) && (motherColorSpot.bodyPart != BodyPart.Mane))
                    {
                        this.colorSpots.Add(motherColorSpot);
                    }
                }
                break;

            case SpotInheritanceParameter.MixSomeMotherAndSomeFatherSpots:
                foreach (ColorSpot fatherColorSpot in fatherTextureInfo.ColorSpots)
                {
                    if ((UnityEngine.Random.value > randomColorBetweenParents) && (fatherColorSpot.bodyPart != BodyPart.Mane))
                    {
                        this.colorSpots.Add(fatherColorSpot);
                    }
                }

                foreach (ColorSpot motherColorSpot in motherTextureInfo.ColorSpots)
                {
                    if ((UnityEngine.Random.value > randomColorBetweenParents) && (motherColorSpot.bodyPart != BodyPart.Mane))
                    {
                        this.colorSpots.Add(motherColorSpot);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// When either parent is Arabian and neither is Appaloosa, every spot collected so far is
    /// marked to blend. ColorSpot is changed through the loop variable, so it is a reference type,
    /// and the same objects in the parents' ColorSpots lists are marked too.
    /// </summary>
    private void BlendSpotsOnArabian()
    {
        if ((fatherBreed == AnimalBreeds.Arabian) || (motherBreed == AnimalBreeds.Arabian))
        {
            if (fatherBreed != AnimalBreeds.Appaloosa && motherBreed != AnimalBreeds.Appaloosa)
            {
                foreach (ColorSpot cs in colorSpots)
                {
                    cs.blend = true;
                }
            }
        }
    }

    /// <summary>
    /// For a dark child colour (grayscale below 0.4), adds each parent's head spots that count as
    /// white and have grayscale above 0.9, skipping spots already listed. A copied texture leaves
    /// mainColor white, so nothing is added then.
    /// </summary>
    private void CopyHeadWhiteSpot()
    {
        Debug.Log("CopyHeadWhiteSpot");
        float whiteSpotGrayscaleMinValue = 0.9f;
        if (mainColor.grayscale < 0.4f)
        {
            foreach (ColorSpot cs in fatherTextureInfo.ColorSpots)
            {
                if (cs.bodyPart == BodyPart.Head)
                {
                    Color color = cs.AverageColor;
                    if (AnimalTextureInfo.IsWhite(color))
                    {
                        if ((color.grayscale > whiteSpotGrayscaleMinValue) && (!this.colorSpots.Contains(cs)))
                        {
                            this.colorSpots.Add(cs);
                        }
                    }
                }
            }

            foreach (ColorSpot cs in motherTextureInfo.ColorSpots)
            {
                if (cs.bodyPart == BodyPart.Head)
                {
                    Color color = cs.AverageColor;
                    if (AnimalTextureInfo.IsWhite(color))
                    {
                        if ((color.grayscale > whiteSpotGrayscaleMinValue) && (!this.colorSpots.Contains(cs)))
                        {
                            this.colorSpots.Add(cs);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds an Appaloosa parent's body spots whose centre lies in one of two rectangles when that
    /// parent's spots are partly inherited, either as some of that parent's spots or as a mix. A
    /// spot is added only once even if both rectangles contain it.
    /// </summary>
    private void CopyAppaloosaBottomSpots()
    {
        // The rectangles are in pixels, scaled by textureWidth. For 1024 they span x 368.64 to
        // 573.44 and y 30.72 to 184.32 or 839.68 to 993.28.
        Rect[] appaLoosaBottomRects = new[] { new Rect(0.36f * textureWidth, 0.03f * textureWidth, 0.2f * textureWidth, 0.15f * textureWidth), new Rect(0.36f * textureWidth, 0.82f * textureWidth, 0.2f * textureWidth, 0.15f * textureWidth) };

        ////////////////////////////////////////// FATHER
        if (fatherBreed == AnimalBreeds.Appaloosa)
        {
            if ((spotInheritanceParameter == SpotInheritanceParameter.CopySomeFatherSpots) || (spotInheritanceParameter == SpotInheritanceParameter.MixSomeMotherAndSomeFatherSpots))
            {
                foreach (ColorSpot cs in fatherTextureInfo.ColorSpots)
                {
                    if (cs.bodyPart == BodyPart.Body)
                    {
                        Point center = cs.Center;
                        foreach (Rect rect in appaLoosaBottomRects)
                        {
                            // Rect.Contains tests the centre point only, so a spot counts even
                            // when most of it lies outside the rectangle.
                            if (rect.Contains(new Vector2(center.x, center.y)) && !colorSpots.Contains(cs))
                            {
                                colorSpots.Add(cs);
                            }
                        }
                    }
                }
            }
        }

        ////////////////////////////////////////// MOTHER
        if (motherBreed == AnimalBreeds.Appaloosa)
        {
            if (spotInheritanceParameter == SpotInheritanceParameter.CopySomeMotherSpots || (spotInheritanceParameter == SpotInheritanceParameter.MixSomeMotherAndSomeFatherSpots))
            {
                foreach (ColorSpot cs in motherTextureInfo.ColorSpots)
                {
                    if (cs.bodyPart == BodyPart.Body)
                    {
                        Point center = cs.Center;
                        foreach (Rect rect in appaLoosaBottomRects)
                        {
                            if (rect.Contains(new Vector2(center.x, center.y)) && !colorSpots.Contains(cs))
                            {
                                colorSpots.Add(cs);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only for a Shire child: adds the lower-foot spots of each Shire parent that are not listed
    /// yet, whatever the body-part and spot settings were.
    /// </summary>
    private void CopyShireLowerFeetSpots()
    {
        Debug.Log("CopyShireLowerFeetSpots");
        if (childAnimalBreed == AnimalBreeds.Shire)
        {
            if (fatherBreed == AnimalBreeds.Shire)
            {
                foreach (ColorSpot fatherColorSpot in fatherTextureInfo.ColorSpots)
                {
                    if ((fatherColorSpot.bodyPart == BodyPart.FrontLeftFootLower) ||
                        (fatherColorSpot.bodyPart == BodyPart.FrontRightFootLower) ||
                        (fatherColorSpot.bodyPart == BodyPart.RearLeftFootLower) ||
                        (fatherColorSpot.bodyPart == BodyPart.RearRightFootLower))
                    {
                        if (!colorSpots.Contains(fatherColorSpot))
                        {
                            colorSpots.Add(fatherColorSpot);
                        }
                    }
                }
            }

            if (motherBreed == AnimalBreeds.Shire)
            {
                foreach (ColorSpot motherColorSpot in motherTextureInfo.ColorSpots)
                {
                    if ((motherColorSpot.bodyPart == BodyPart.FrontLeftFootLower) ||
                        (motherColorSpot.bodyPart == BodyPart.FrontRightFootLower) ||
                        (motherColorSpot.bodyPart == BodyPart.RearLeftFootLower) ||
                        (motherColorSpot.bodyPart == BodyPart.RearRightFootLower))
                    {
                        if (!colorSpots.Contains(motherColorSpot))
                        {
                            colorSpots.Add(motherColorSpot);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Loads the built-in texture named by the chosen descriptor and keeps only its pixels. If
    /// loading returns null, the pixel array stays null and that null is what TexturePaint
    /// receives.
    /// </summary>
    private void PrepareChildTexture()
    {
        Debug.Log("PrepareChildTexture");

        Texture2D grayscaleMapTexture = AnimalFactory.LoadBuiltInTextureForAnimal(
            animalType, 
            grayscaleMapDescriptor.GrayscaleMapBreed, 
            grayscaleMapDescriptor.GrayscaleMapTextureNumber, 
            AnimalFactory.DeviceTextureSize, 
            true);
        grayscaleMapTexturePixels = grayscaleMapTexture != null ? grayscaleMapTexture.GetPixels32() : null;
        if (grayscaleMapTexture != null)
        {
            UnityEngine.Object.Destroy(grayscaleMapTexture);
            grayscaleMapTexture = null;
        }

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Paints the child from the mask, colour settings, grayscale map, both parents' pixels with
    /// their chosen body parts, and the collected spots. The head correction then runs on the
    /// result. The flag is set last, so the next DoProcessing call moves on only after the pixels
    /// exist.
    /// </summary>
    private void CreateChildTexturePixels()
    {
        Debug.Log("CreateChildTexturePixels");
        childTexturePixels = TexturePaint.CreateAnimalTexture(childAnimalName, 
            maskBodyPartPixels, 
            mainColor, 
            mainColorConstantBrightenCoeff, 
            grayscaleMapTexturePixels, 
            fatherTexturePixels, 
            fatherBodyParts, 
            motherTexturePixels, 
            motherBodyParts, 
            colorSpots, 
            false, 
            0, 
            pixelStep);
        FixWhiteSpotOnHeadIfOtherColor();
        childTexturePixelsCreated = true;
    }

    /// <summary>
    /// For three grayscale maps (Hanoverian texture 1, any Mustang, Thoroughbred texture 1) it
    /// repaints bright pixels in two strips at the texture's left edge as neutral gray. Only pixels
    /// brighter than the main colour are changed.
    /// </summary>
    private void FixWhiteSpotOnHeadIfOtherColor()
    {
        // && binds tighter than ||, so the texture number 1 check applies only to Hanoverian and
        // Thoroughbred, not to Mustang.
        if (grayscaleMapDescriptor.GrayscaleMapBreed == AnimalBreeds.Hanoverian && grayscaleMapDescriptor.GrayscaleMapTextureNumber == 1
            || grayscaleMapDescriptor.GrayscaleMapBreed == AnimalBreeds.Mustang
            || grayscaleMapDescriptor.GrayscaleMapBreed == AnimalBreeds.Thoroughbred && grayscaleMapDescriptor.GrayscaleMapTextureNumber == 1)
        {
            // For width 1024 the loops cover x 0 to 39 with y 716 to 828, and x 0 to 45 with y 92
            // to 203. The bounds are cut to integers.
            Rect[] appaLoosaBottomRects = new[]
            {
                new Rect(0, 0.70f * textureWidth,  0.04f * textureWidth, 0.11f * textureWidth),
                new Rect(0, 0.09f * textureWidth,  0.045f * textureWidth, 0.11f * textureWidth)
            };

            foreach (Rect rect in appaLoosaBottomRects)
            {
                for (var y = (int)rect.y; y < (int)rect.yMax; y++)
                {
                    int wy = y * textureWidth;
                    for (var x = (int)rect.x; x < (int)rect.xMax; x++)
                    {
                        int xy = x + wy;

                        Color fixedColor = childTexturePixels[xy];
                        float colorMaxValue = Mathf.Max(fixedColor.r, fixedColor.g, fixedColor.b);

                        // Color32 converts to Color, so the tests work on 0 to 1 channel values.
                        if ((fixedColor.grayscale > 0.5f) && colorMaxValue > 0.6f && (fixedColor.grayscale > mainColor.grayscale))
                        {
                            // Raises the strongest channel toward white. Example: 0.64 becomes 0.8
                            // times 1.25 = 1.0, so the pixel turns 255 white; 0.61 becomes about
                            // 0.976, about 248 gray.
                            colorMaxValue = Mathf.Sqrt(colorMaxValue) * 1.25f;

                            if (colorMaxValue > 1)
                            {
                                colorMaxValue = 1;
                            }

                            Color32 pixel = new Color32((byte)(colorMaxValue * 255), (byte)(colorMaxValue * 255), (byte)(colorMaxValue * 255), 255);
                            childTexturePixels[xy] = pixel;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called only after SaveBreedingDebugInfo has used both infos. After this
    /// DoneProcessingParentTextures is false and ToString shows no infos. The ColorSpot objects
    /// stay alive through colorSpots.
    /// </summary>
    private void FreeParentsTextureInfo()
    {
        fatherTextureInfo = null;
        motherTextureInfo = null;

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Releases every painting input once childTexturePixels exists. No stage after this one reads
    /// these fields or adds to colorSpots.
    /// </summary>
    private void FreeMaskAndGrayscaleMapPixels()
    {
        fatherTexturePixels = null;
        motherTexturePixels = null;
        maskBodyPartPixels = null;
        grayscaleMapTexturePixels = null;        
        colorSpots = null;

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Builds the Texture2D from the painted pixels and uploads it with Apply, then drops the pixel
    /// array.
    /// </summary>
    private void CreateChildTexture()
    {
        Debug.Log("CreateChildTexture");
        childTexture = new Texture2D(textureWidth, textureWidth);
        childTexture.SetPixels32(childTexturePixels);
        childTexture.Apply();
        childTexturePixels = null;

        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        // The child records the grayscale map's texture number rather than a parent's number.
        this.childTextureNumber = grayscaleMapDescriptor.GrayscaleMapTextureNumber;
    }

    public override string ToString()
    {
        // The parent infos appear only while both analyses are done. Otherwise null is printed,
        // and after FreeParentsTextureInfo it is always null.
        return string.Format("[Breeding: AnimalType={0}, ChildAnimalName={1}, ChildAnimalBreed={2}, ChildTexture={3}, ProcessDelayedInBackground={4}, DoneProcessingParentTextures={5}, FatherTextureInfo={6}, MotherTextureInfo={7}, BreedingState={8}]", AnimalType, ChildAnimalName, ChildAnimalBreed, ChildTexture, ProcessDelayedInBackground, DoneProcessingParentTextures, DoneProcessingParentTextures ? FatherTextureInfo : null, DoneProcessingParentTextures ? MotherTextureInfo : null, BreedingState);
    }
}
