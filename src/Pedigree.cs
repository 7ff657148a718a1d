/*
 * Serializable record of an animal's identity, breed, looks, ancestry, owner relations, abilities
 * and physical stats, nested through mother and father pedigrees. CreateRootPedigree starts a
 * lineage: it assigns a fresh guid, fills both parents with the same type and breed, and applies
 * breed defaults last so they override the field initializers. Identity rests on the guid alone.
 */
using System;

[Serializable()]
public class Pedigree
{
	public AnimalTypes animalType;
	public AnimalBreeds animalBreed;
	public string customAnimalBreed;
	// deterministically chooses from texture array
	// of given animalType and animalBreed
	public int textureNumber;
	
	public string name;

	// serializeable
	public Pedigree motherPedigree;
	public Pedigree fatherPedigree;
	public string breededBy;
	public string ownerName;
	
	// if any
	public Pregnancy pregnancy;
	public bool knowsOwner = false;
	public bool greetsOwnerByApproaching = false;
	public bool greetsOwnerByNeighing = false;
	public bool greetsOwnerByJumping = false;
	public bool greetsOwnerByRear = false;

	public bool canBreakPaddockBorder = false;
	public bool canBreakPaddockDoor = false;
	public bool canJumpPaddockBorder = false;
	public bool canUnlockPaddockDoor = false;
	public bool canJumpPaddockDoor = false;
	
	public bool sportHorse = false;
	
	/// <summary>
	/// The default growth of 1 already meets the growth condition in IsBreedingMature.
	/// </summary>
	public float growth = 1.0f;
	public float age = 10.0f;

	// dynamic
	public Guid guid = Guid.Empty;


	public Gender gender = Gender.Male;
	public DateTime foaled = DateTime.Now;
	public string color = string.Empty;
	
	// cm
	public float height = 170;
	// kg
	public float weight = 500; 
	// m/s
	public float maxSpeed = 60;
	public float agility = 1;
	public float strength = 1;

	public float customScaleX = 1.0f;
	public float customScaleY = 1.0f;
	public float customScaleZ = 1.0f;

	public Pedigree()
	{
	}
	
	public void CreateRootPedigree(
		string aName,
		Gender aGender, 
		AnimalTypes aAnimalType,
		AnimalBreeds aAnimalBreed,
		int aTextureNumber,
		float aGrowth)
	{
		this.animalType = aAnimalType;
		this.animalBreed = aAnimalBreed;
		this.textureNumber = aTextureNumber;
		this.growth = aGrowth;
		
		this.guid = Guid.NewGuid();
		this.name = aName;
		this.gender = aGender;
		this.foaled = DateTime.Now;
		
		// The parents are placeholders holding only type, breed and gender; their guid stays
		// Guid.Empty, so Equals treats the two parents as equal to each other.
		this.motherPedigree = new Pedigree();
		this.motherPedigree.animalType = aAnimalType;
		this.motherPedigree.animalBreed = this.animalBreed;
		this.motherPedigree.gender = Gender.Female;
		
		this.fatherPedigree = new Pedigree();
		this.fatherPedigree.animalType = aAnimalType;
		this.fatherPedigree.animalBreed = this.animalBreed;
		this.fatherPedigree.gender = Gender.Male;
		
		// Runs after foaled is set above, so for a human the backdating to twenty years earlier is
		// what remains.
		ApplyBreedDefaults();
	}
	
	public void ApplyBreedDefaults()
	{
		// Only the Human type and the Shire breed change anything; other values keep the field
		// defaults, such as weight 500 and maxSpeed 60.
		switch(this.animalType) {
		case AnimalTypes.Human:
			this.weight = 70; 
			this.maxSpeed = 45;
			this.foaled = DateTime.Now.AddYears(-20);			
			break;
		}
		switch(this.animalBreed) {
		case AnimalBreeds.Shire:
			this.agility = (float) 0.8;
			break;
		}
	}

	/// <summary>
	/// Equality and the hash both use guid, so two equal pedigrees hash alike in a dictionary or set.
	/// </summary>
	public override int GetHashCode ()
	{
		return this.guid.GetHashCode ();
	}
	
	public override bool Equals (object o)
	{
		// Null or a non-Pedigree gives false; any two pedigrees still at Guid.Empty compare equal.
		return o is Pedigree && this.guid == (o as Pedigree).guid;
	}
	
	public override string ToString()
	{
		// Parents are formatted through their own ToString, so the text nests all recorded
		// ancestry, and a null parent prints as empty.
		return string.Format ("[Pedigree animalType = {0}, animalBreed = {1}, customAnimalBreed = {2}, guid = {3}, name = {4}, gender = {5}, motherPedigree = {6}, fatherPedigree = {7}, foaled = {8}, height = {9}, weight = {10}, maxSpeed = {11}, agility = {12}, strength = {13}, growth = {14}]", animalType, animalBreed, customAnimalBreed, guid, name, gender, motherPedigree, fatherPedigree, foaled, height, weight, maxSpeed, agility, strength, growth);
	}
}
