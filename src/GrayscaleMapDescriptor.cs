/*
 * An immutable record with five values. Inheritance builds one from each data row of a CSV and
 * filters the records by source breed and source texture number. Every value is set once in the
 * constructor and only exposed through read-only properties.
 */
using UnityEngine;

public class GrayscaleMapDescriptor 
{

	/// <summary>
	/// The source fields name the animal texture a record is matched against when filtering.
	/// </summary>
	private AnimalBreeds sourceAnimalBreed;
	private int sourceAnimalTextureNumber;
	private GrayscaleMapType grayscaleMapType;
	/// <summary>
	/// The grayscale map fields describe the map that the record points to for that source.
	/// </summary>
	private AnimalBreeds grayscaleMapBreed;
	private int grayscaleMapTextureNumber;

	/// <summary>
	/// The parameter order follows the column order that Inheritance reads from the CSV: columns 0
	/// through 4.
	/// </summary>
	public GrayscaleMapDescriptor (AnimalBreeds sourceAnimalBreed, int sourceAnimalTextureNumber, GrayscaleMapType grayscaleMapType, 
	                               AnimalBreeds grayscaleMapBreed, int grayscaleMapTextureNumber)
	{
		this.sourceAnimalBreed = sourceAnimalBreed;
		this.sourceAnimalTextureNumber = sourceAnimalTextureNumber;
		this.grayscaleMapType = grayscaleMapType;
		this.grayscaleMapBreed = grayscaleMapBreed;
		this.grayscaleMapTextureNumber = grayscaleMapTextureNumber;
	}

	public AnimalBreeds GrayscaleMapBreed {
		get {
			return this.grayscaleMapBreed;
		}
	}

	public int GrayscaleMapTextureNumber {
		get {
			return this.grayscaleMapTextureNumber;
		}
	}

	public GrayscaleMapType GrayscaleMapType {
		get {
			return this.grayscaleMapType;
		}
	}

	public AnimalBreeds SourceAnimalBreed {
		get {
			return this.sourceAnimalBreed;
		}
	}

	public int SourceAnimalTextureNumber {
		get {
			return this.sourceAnimalTextureNumber;
		}
	}

   
	public override string ToString ()
	{
		return string.Format ("[GrayscaleMapDescriptor: SourceAnimalBreed={0}, SourceAnimalTextureNumber={1}, GrayscaleMapType={2}, GrayscaleMapBreed={3}, GrayscaleMapTextureNumber={4}]", 
		                      SourceAnimalBreed, SourceAnimalTextureNumber, this.GrayscaleMapType, GrayscaleMapBreed, GrayscaleMapTextureNumber);
	}

}
