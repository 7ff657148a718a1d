/*
 * Serializable payload: a horse id and a flag for texture, mesh and pregnancy data.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetHorseDataRequest
    {
        public string HorseId;
        public bool IncludeHorseTextureMeshAndPregnancy;



        public override string ToString()
        {
            // A bool prints as True or False, for example
            // IncludeHorseTextureMeshAndPregnancy=True.
            return string.Format("[GetHorseDataRequest HorseId={0} IncludeHorseTextureMeshAndPregnancy={1}]", HorseId, IncludeHorseTextureMeshAndPregnancy);
        }
    }
}
