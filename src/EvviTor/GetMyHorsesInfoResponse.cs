/*
 * Serializable payload of HorseData entries plus info strings.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetMyHorsesInfoResponse
    {
        public HorseData[] MyHorsesInfo;
        public string[] Info;



        public override string ToString()
        {
            // Both arrays print by type name, not by count or contents.
            return string.Format("[GetMyHorsesInfoResponse MyHorsesInfo={0}, Info={1}]", MyHorsesInfo, Info);
        }
    }
}
