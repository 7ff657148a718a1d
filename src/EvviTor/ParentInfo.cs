/*
 * Pedigree tree node holding a horse id plus stallion and mare nodes; ToString recurses through
 * every ancestor.
 */
using System;

namespace EvviTor
{
	[Serializable]
	public class ParentInfo
	{
		public string HorseId;

		public ParentInfo ParentStallion;
		public ParentInfo ParentMare;

		public ParentInfo () { }

		public override string ToString ()
		{
			return string.Format ("[ParentInfo HorseId={0}, ParentStallion={1}, ParentMare={2}]",
				HorseId, ParentStallion, ParentMare
			);
		}
	}
}
