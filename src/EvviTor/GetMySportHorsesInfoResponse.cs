/*
 * Serializable payload of sport HorseData entries plus info strings.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetMySportHorsesInfoResponse
    {
        public HorseData[] SportHorsesInfo;
        public string[] Info;



        public override string ToString()
        {
            // Both arrays print by type name only.
            return string.Format("[GetMySportHorsesInfoResponse SportHorsesInfo={0}, Info={1}]", SportHorsesInfo, Info);
        }
    }
}
