/*
 * Computes a one-byte checksum of a byte array as two uppercase hex digits, using one of three
 * position-based mixing schemes chosen by index and varied by a small secret value. Also defines
 * serializable data classes for horse files and their timestamps, horse sales, in-app purchases,
 * team join requests and player messages.
 */
using System;

using EvviTor;

namespace EvviTor
{
	public class DebugUtils
	{
		/// <summary>
		/// Adds every byte, then extra amounts from the branch for index 0, 1 or 2; any other index
		/// gives the plain byte sum. Each secret0to99 test can match only when the value is below
		/// its modulus, so with 5 the i % 3 test never fires while i % 18 fires at 5, 23, 41. A
		/// null array throws; an empty one gives 00.
		/// </summary>
		internal static string CalculateChecksum(byte[] byteToCalculate, int secret0to99, int index)
		{
			long checkSum = 0;
			int i = 0;			
			foreach (byte b in byteToCalculate) 
			{
				checkSum += (int) b;				
				
				if (index == 0)
				{
					if (i % 3 == secret0to99)
					{
						checkSum ++;
					}
					if (i % 8 == 0)
					{
						checkSum --;
					}							
					                           
					if (i % 18 == secret0to99)
					{
						checkSum += (int) b;
					}			
					if (i % 28 == 0)
					{
						checkSum -= (int) ( b / 2);
					}							
					                           
					if (i % 98 == secret0to99)
					{
						checkSum += (int) ( b / 4);
					}
					// At i = 0 this adds 0; at i = 199 with secret0to99 9 it adds 199 / 10 = 19.
					// Keeping the secret within 0 to 99 keeps the divisor at least 1.
					if (i % 199 == 0)
					{
						checkSum += i / (secret0to99 + 1);
					}
				}
				else if (index == 1)
				{
					// Example with bytes {10, 20}, index 1 and secret 0: at i = 0 the sum goes 10,
					// +1, -1, +10 to 20; at i = 1 only the byte is added, giving 40, which prints
					// 28.
					if (i % 5 == secret0to99)
					{
						checkSum ++;
					}
					if (i % 9 == 0)
					{
						checkSum --;
					}							
					                           
					if (i % 27 == secret0to99)
					{
						checkSum += (int) b;
					}			
				}
				else if (index == 2)
				{					
					if (i % 29 == 0)
					{
						checkSum -= (int) ( b / 2);
					}							
					                           
					if (i % 88 == secret0to99)
					{
						checkSum += (int) ( b / 4);
					}
					if (i % 129 == 0)
					{
						checkSum += i / (secret0to99 + 1);
					}
				}
				i ++;
			}
			// Masking keeps the low 8 bits even of a negative sum. One byte 0 with index 0 and
			// secret 5 sums to -1, since only the i % 8 step subtracts. Then -1 & 0xff is 255,
			// printed FF.
			checkSum = checkSum & 0xff;
			string toReturn = checkSum.ToString("X2");
			return toReturn;
		}
	}

	[Serializable]
	public class HorseData : HorseMetadata
	{
		/// <summary>
		/// Each byte array pairs with a same-named LastModifiedTime field in HorseMetadata, which
		/// holds only the id, the name and those times.
		/// </summary>
		public byte[] Pedigree;
		public byte[] Texture;
		public byte[] Mesh;
		
		public byte[] PregnancyFolderFatherPedigree;
		public byte[] PregnancyFolderFatherMesh;
		public byte[] PregnancyFolderFatherTexture;

		public byte[] PortraitPicture;

		public byte[] PreviewPicture;
		
		public override string ToString ()
		{
			// Prints each byte array's length rather than its contents, with null shown as 0.
			return base.ToString() + string.Format("[HorseData Pedigree={0}, Texture={1}, Mesh={2}, PregnancyFolderFatherPedigree={3}, PregnancyFolderFatherMesh={4}, PregnancyFolderFatherTexture={5}, PortraitPicture={6}, PreviewPicture={7}]", LengthOf(Pedigree), LengthOf(Texture), LengthOf(Mesh), LengthOf(PregnancyFolderFatherPedigree), LengthOf(PregnancyFolderFatherMesh), LengthOf(PregnancyFolderFatherTexture), LengthOf(PortraitPicture), LengthOf(PreviewPicture));
		}
		
		private int LengthOf(byte[] bytes) 
		{
			if (bytes == null) 
			{
				return 0;			
			}
			
			return bytes.Length;
		}		
	}
	
	[Serializable]
	public class HorseMetadata
	{
		public string HorseId;
		public string HorseName;
		public DateTime PedigreeLastModifiedTime;
		public DateTime TextureLastModifiedTime;
		public DateTime MeshLastModifiedTime;
		
		public DateTime PregnancyFolderFatherPedigreeLastModifiedTime;
		public DateTime PregnancyFolderFatherMeshLastModifiedTime;
		public DateTime PregnancyFolderFatherTextureLastModifiedTime;
		
		public DateTime PortraitPictureLastModifiedTime;

		public DateTime PreviewPictureLastModifiedTime;
		
		public override string ToString ()
		{
			return string.Format("[HorseMetadata HorseId={0}, HorseName={1}, PedigreeLastModifiedTime={2}, TextureLastModifiedTime={3}, MeshLastModifiedTime={4}, PregnancyFolderFatherPedigreeLastModifiedTime={5}, PregnancyFolderFatherMeshLastModifiedTime={6}, PregnancyFolderFatherTextureLastModifiedTime={7}, PortraitPictureLastModifiedTime={8}, PreviewPictureLastModifiedTime={9}]", HorseId, HorseName, PedigreeLastModifiedTime, TextureLastModifiedTime, MeshLastModifiedTime, PregnancyFolderFatherPedigreeLastModifiedTime, PregnancyFolderFatherMeshLastModifiedTime, PregnancyFolderFatherTextureLastModifiedTime, PortraitPictureLastModifiedTime, PreviewPictureLastModifiedTime);
		}
	}
	
	[Serializable]
	public class HorseSaleData
	{
		public string HorseId;
		public bool ForSale;
		public int SaleType;
		public decimal Price;
		public decimal AuctionMinimumPrice;
		public decimal AuctionSalePrice;
		public string Description;
		
		public string[] InfoData;
		/// <summary>
		/// InfoObject is typed object, so whatever it holds is written with its own runtime type
		/// and must be serializable. ToString leaves out ForSale, Description and all three Info
		/// fields.
		/// </summary>
		public object InfoObject;
		public byte[] InfoBytes;
		
		public override string ToString ()
		{
			return string.Format ("[HorseSaleData HorseId={0}, SaleType={1}, Price={2}, AuctionMinimumPrice={3}, AuctionSalePrice={4}]", HorseId, SaleType, Price, AuctionMinimumPrice, AuctionSalePrice);
		}
	}

	[Serializable]
	public class InAppPurchaseInfo
	{
		public long Id;
		public string Name;
		public string Product;
		/// <summary>
		/// The default of 1 is set by the field initializer for objects made with new.
		/// BinaryFormatter does not run constructors when reading, so a deserialized object takes
		/// Quantity from its data.
		/// </summary>
		public int Quantity = 1;
		public string Receipt;
		
		public string[] OtherInfo;

		public override string ToString ()
		{
			return string.Format ("[InAppPurchaseInfo Id={0}, Name={1}, Product={2}, Quantity={3}, Receipt={4}]", Id, Name, Product, Quantity, Receipt);
		}
	}

	[Serializable]
	public class JoinTeamInfo
	{
		public long TeamId;
		public long PlayerId;
		public string PlayerDisplayName;
		public DateTime RequestDateTime;
		public DateTime InvitationDateTime;
		public long InvitedByPlayerId;
		public string InvitedByPlayerDisplayName;
	}

	[Serializable]
	public class Message
	{
		public long Id;
		public long FromPlayerId;
		public long ToPlayerId;
		public string ContentText;
		public string Parameter;
		public string Action;
		public DateTime DateTimeSent;
		
		public override string ToString ()
		{
			// Prints send time and text, then Parameter and Action between bars, e.g. <time> hello
			// |p|a|; the ids are left out.
			return string.Format ("{0} {1} |{2}|{3}|", DateTimeSent, ContentText, Parameter, Action);
		}
	}
}
