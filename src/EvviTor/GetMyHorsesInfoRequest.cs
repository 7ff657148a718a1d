/*
 * Serializable payload whose only field is a result set filter.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetMyHorsesInfoRequest
    {
        public ResultSetFilter Filter;
    }
}
