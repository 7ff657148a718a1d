/*
 * Holds parent info and pedigree bytes; unlike the neighbouring types, it has no [Serializable]
 * attribute.
 */
namespace EvviTor
{
    public class GetHorseParentsInfoResponse
    {
        public ParentInfo ParentsInfo;
        public byte[] Pedigrees;
    }
}
