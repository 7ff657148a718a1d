/*
 * Reads breeding and grayscale-map tables from CSV text assets that are loaded through Resources,
 * using a path chosen per animal type. The lines are split on newlines and the cells on commas.
 * Enum values are parsed by name, so a cell that is not a valid name throws.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Inheritance 
{

	public Inheritance ()
	{

    }
    
    /// <summary>
    /// The breeding grid has mother breeds across the header row and father breeds down the first
    /// column. The child breed is read from their intersection.
    /// </summary>
    public static AnimalBreeds GetChildAnimalBreed(AnimalTypes animalType, AnimalBreeds motherBreed, AnimalBreeds fatherBreed) {

        string filePath = Paths.BuiltInBreedingCsvPath (animalType);

        // Load from resources
        TextAsset data = (TextAsset)Resources.Load(filePath, typeof(TextAsset));
        string fileContent = data.text;

        // Split lines
        string[] lines = fileContent.Split('\n');

        //find column that matches mother
        if (lines.Length > 0) {
            // If no header cell matches the mother, this stays 0, so the value returned is the
            // father row's own first cell.
            int indexToLook = 0;
            string headerLine = lines [0];
            string[] headerColumns = headerLine.Split (',');
            
            for (int columnIndex = 0; columnIndex < headerColumns.Length; columnIndex++ ){
                string columnValue = headerColumns[columnIndex].Trim();
                if (columnValue.Equals(motherBreed.ToString())) {
                    indexToLook = columnIndex;
                    break;
                }
            }

            //find row that matches father
            foreach (string line in lines) {
                string[] columns = line.Split(',');
                
                if (columns.Length > 0) {
                    string columnValue = columns[0].Trim();
                    if (columnValue.Equals(fatherBreed.ToString())){
                        string breedToReturn = columns[indexToLook];
                        AnimalBreeds breedToConvert = (AnimalBreeds) Enum.Parse(typeof(AnimalBreeds), breedToReturn);
                        return breedToConvert;
                    }
                }
            }
        }

        // Reached when there are no lines or no row for the father. The result falls back to
        // Hanoverian.
        Debug.LogWarning ("Breed not found for " + motherBreed + " and " + fatherBreed);
        return AnimalBreeds.Hanoverian;
    }

	/// <summary>
	/// Skips the first two lines. Rows with fewer than five columns, such as a trailing blank line,
	/// are ignored.
	/// </summary>
	public static List<GrayscaleMapDescriptor> GrayscaleMapDescriptors(AnimalTypes animalType, 
	                                                                  AnimalBreeds animalBreed, int animalTextureNumber)
	{
		
		List<GrayscaleMapDescriptor> result = new List<GrayscaleMapDescriptor>();

		string filePath = Paths.BuiltInGrayscaleTextureMapDescriptionsPath(animalType);
		
		// Load from resources
		TextAsset data = (TextAsset)Resources.Load(filePath, typeof(TextAsset));
		string fileContent = data.text;
		
		// Split lines
		string[] lines = fileContent.Split('\n');
		for (int index=0; index< lines.Length; index++) {

			if (index < 2) {
				// Skip header
				continue;
			}

			string line = lines[index];
			string[] columns = line.Split(',');
		    if (columns.Length >= 5) {
		        GrayscaleMapDescriptor item = new GrayscaleMapDescriptor (
		            (AnimalBreeds) Enum.Parse(typeof(AnimalBreeds), columns[0]),
		            Int32.Parse(columns[1]),
		            (GrayscaleMapType)Enum.Parse(typeof(GrayscaleMapType), columns[2]),
		            (AnimalBreeds) Enum.Parse(typeof(AnimalBreeds), columns[3]),
		            Int32.Parse(columns[4]));
		        // AnimalBreeds.All matches every source breed, and a texture number of zero or
		        // below matches every texture.
		        if (animalBreed == AnimalBreeds.All || animalBreed == item.SourceAnimalBreed) {
		            if (animalTextureNumber <= 0 || animalTextureNumber == item.SourceAnimalTextureNumber) {
		                result.Add(item);
		            }
		        }
		   }
		}
		return result;
	}

	/// <summary>
	/// Passing All and -1 disables both filters, so every parsed row is returned.
	/// </summary>
	public static List<GrayscaleMapDescriptor> GrayscaleMapDescriptors(AnimalTypes animalType)
	{
		return GrayscaleMapDescriptors (animalType, AnimalBreeds.All, -1);
	}

	
}
