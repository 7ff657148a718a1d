/*
 * Serializable payload wrapping one HorseMetadata; ToString embeds its text, or nothing when it is
 * null.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetHorseMetadataResponse
    {
        public HorseMetadata Metadata;



        public override string ToString()
        {
            return string.Format("[GetHorseMetadataResponse Metadata={0}]", Metadata);
        }
    }
}
