/*
 * Six chat categories with explicit numeric values, zero through five.
 */
namespace EvviTor
{
	public enum ChatTypes
	{
		PrivateConversation = 0,
		PublicDiscussion = 1,
		CompetitionComments = 2,
		ContestComments = 3,
		CourseDesignComments = 4,
		HorseComments = 5
	}
}
