/*
 * Serializable payload: one CoinsInfo object plus an array of info strings.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetMyCoinsInfoResponse
    {
        public CoinsInfo Info;

        public string[] InfoString;
    }
}
