/*
 * Serializable set of search text, sort type and paging values.
 */
using System;

namespace EvviTor
{
	[Serializable]
	public class ResultSetFilter
	{
		public string SearchString;
		public int SortType;
		public int PageIndex;
		public int NumRowsPerPage;
		
		public ResultSetFilter ()
		{
		}
	}
}
