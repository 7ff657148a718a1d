/*
 * Serializable payload holding one string Id for a preview picture.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetHorsePreviewPictureRequest
    {
        public string Id;
    }
}
