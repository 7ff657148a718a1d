/// <summary>
/// Extends ListItem with an animal type and a wild flag, and formats the item three ways. Each
/// format shows parameter1 as the scene name, and ToString spaces it out with
/// UIUtils.AddSpacesToSentence.
/// </summary>
public class AnimalInfoListItem : ListItem
{
	public AnimalTypes type;
	public bool wild;

	public AnimalInfoListItem () {
	}

	public override string ToString ()
	{
		return name + "\n" + description + " on scene " + UIUtils.AddSpacesToSentence(parameter1, true);
	}

	public string ToString3 ()
	{
		return string.Format ("[AnimalInfoListItem name={0}, type={1}, description={2}, sceneName={3}, wild={4}]", 
			name, type, description, parameter1, wild);
	}

	public string ToString2 ()
	{
		return 
			name + 
			" [" + description + "]"+ 
			"\n"+
			((!wild) ? "My" :  "Wild") +
			"   scene=" + parameter1;			
	}
}
