/*
 * Serializable payload splitting horses into owned and not-owned metadata arrays, plus info
 * strings.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetHorsesOwnershipStatusResponse
    {
        public HorseMetadata[] OwnHorses;
        public HorseMetadata[] NotOwnedHorses;
        public string[] Info;



        public override string ToString()
        {
            // All three arrays print by type name, never by their elements.
            return string.Format("[GetHorsesOwnershipStatusResponse OwnHorses={0}, NotOwnedHorses={1}, Info={2}]", OwnHorses, NotOwnedHorses, Info);
        }
    }
}
