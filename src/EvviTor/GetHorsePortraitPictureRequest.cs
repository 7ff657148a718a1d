/*
 * Serializable payload holding one string Id for a portrait picture.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetHorsePortraitPictureRequest
    {
        public string Id;
    }
}
