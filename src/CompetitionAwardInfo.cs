/*
 * Packs four byte-sized award numbers (trophy, medal, rosette, rosette country) into one decimal
 * int and unpacks them again. The int constructor and PrizeCupImageIndex are inverses for in-range
 * values.
 */
using System;

public class CompetitionAwardInfo {

	public byte AwardTrophyNumber = 0;
	public byte AwardMedalNumber = 0;
	public byte AwardRosetteNumber = 0;
    public byte AwardRosetteCountryId = 0;
	
	public CompetitionAwardInfo() {
	}

	/// <summary>
	/// Peels off decimal fields from the top, e.g. 12034005 gives trophy 1, medal 20, rosette 34
	/// and country 5. Convert.ToByte throws OverflowException when a field is above 255 or
	/// negative.
	/// </summary>
	public CompetitionAwardInfo(int prizeCupImageIndex) {
			
		AwardTrophyNumber = Convert.ToByte(prizeCupImageIndex/10000000);
		prizeCupImageIndex = prizeCupImageIndex - AwardTrophyNumber * 10000000;
		AwardMedalNumber = Convert.ToByte(prizeCupImageIndex/100000);
		prizeCupImageIndex = prizeCupImageIndex - AwardMedalNumber * 100000;
		AwardRosetteNumber = Convert.ToByte(prizeCupImageIndex/1000);
		prizeCupImageIndex = prizeCupImageIndex - AwardRosetteNumber * 1000;
		AwardRosetteCountryId = Convert.ToByte(prizeCupImageIndex);
	}
	
	public int PrizeCupImageIndex {
		get {
			// Medal or rosette values of 100 or more spill into the next field, so they do not
			// round-trip.
			return AwardTrophyNumber * 10000000 + AwardMedalNumber * 100000 + AwardRosetteNumber * 1000 + AwardRosetteCountryId;
		}
	}

    public override string ToString() {
        return string.Format("[CompetitionAwardInfo: PrizeCupImageIndex={0}, AwardTrophyNumber={1}, AwardMedalNumber={2}, AwardRosetteNumber={3}, AwardRosetteCountryId={4}]", 
                             PrizeCupImageIndex, AwardTrophyNumber, AwardMedalNumber, AwardRosetteNumber, AwardRosetteCountryId);

    }
}
