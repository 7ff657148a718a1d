/*
 * Serializable payload wrapping one HorseData; ToString shows it through its own ToString.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetHorseDataResponse
    {
        public HorseData Data;



        public override string ToString()
        {
            return string.Format("[GetHorseDataResponse Data={0}]", Data);
        }
    }
}
