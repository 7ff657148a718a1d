/*
 * Serializable payload holding one contest id; for 5, ToString prints "[CreateContestResponse
 * ContestId=5]".
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class CreateContestResponse
    {
        public long ContestId;



        public override string ToString()
        {
            return string.Format("[CreateContestResponse ContestId={0}]", ContestId);
        }
    }
}
