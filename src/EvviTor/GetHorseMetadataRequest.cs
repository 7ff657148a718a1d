/*
 * Serializable payload holding a horse id string, which ToString prints inside brackets.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetHorseMetadataRequest
    {
        public string HorseId;



        public override string ToString()
        {
            return string.Format("[GetHorseMetadataRequest HorseId={0}]", HorseId);
        }
    }
}
