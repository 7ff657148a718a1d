/// <summary>
/// Lives outside the EvviTor namespace and lacks [Serializable].
/// </summary>
public class GetHorseParentsInfoRequest
{
    public string HorseId;
}
