/*
 * Serializable record of one horse sale with seller and buyer ids and names, price, time, two
 * ownership flags and an optional HorseData.
 */
using System;

namespace EvviTor
{
	[Serializable]
	public class SaleInfo
	{
		public long Id;
		public string HorseId;
		public string HorseName;
		
		public long FromPlayerId;
		public string FromPlayer;
		
		public long ToPlayerId;
		public string ToPlayer;
		
		public decimal Price;
		
		public DateTime DateAndTime;
		
		public bool SoldByMe;
		public bool PurchasedByMe;
		
		
		public HorseData Horse;
		
		
		/// <summary>
		/// info is left out of ToString, so its contents never appear in that string.
		/// </summary>
		public string[] info;
		
		
		public SaleInfo ()
		{
		}
		
		
		public override string ToString ()
		{
			return string.Format (
				"[SaleInfo "
				+ "Id={0}, HorseId={1}, HorseName={2}, "
				+ "FromPlayerId={3}, FromPlayer={4}, ToPlayerId={5}, ToPlayer={6}, Price={7}, DateAndTime={8}, "
				+ "SoldByMe={9}, PurchasedByMe={10}, "
				+ "Horse = {11}]",
				Id, HorseId, HorseName,
				FromPlayerId, FromPlayer, ToPlayerId, ToPlayer, Price, DateAndTime,
				SoldByMe, PurchasedByMe,
				Horse
			);
		}
	}
}
