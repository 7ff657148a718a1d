namespace EvviTor
{
	public class CustomDataContractSerializer
	{
	}
}
