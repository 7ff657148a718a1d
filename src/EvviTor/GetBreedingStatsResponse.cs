/*
 * Serializable container of totals, two groups of weekly horse highlights with owner details, and
 * eleven jagged object arrays of statistics. ToString prints only a subset of these fields.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetBreedingStatsResponse
    {
        public decimal TotalTurnover;
        public long TotalNumberOfSales;
        public long TotalNumberOfContests;
        public long TotalNumberOfLikes;
        public long TotalNumberOfHorses;
        /// <summary>
        /// The most-popular group identifies the horse by a string id and its owner by a long id.
        /// </summary>
        public string MostPopularHorseOfTheWeekId;
        public long MostPopularHorseOfTheWeekNumVotes;
        public string MostPopularHorseOfTheWeekName;
        public long MostPopularHorseOfTheWeekOwnerId;
        public string MostPopularHorseOfTheWeekOwnerName;

        public string MostExpensiveHorseOfTheWeekId;
        public string MostExpensiveHorseOfTheWeekName;
        public long MostExpensiveHorseOfTheWeekOwnerId;
        public string MostExpensiveHorseOfTheWeekOwnerName;
        public decimal MostExpensiveHorseOfTheWeekPriceSold;

        /// <summary>
        /// These eleven fields are jagged arrays of object, so their element types are not checked
        /// at compile time.
        /// </summary>
        public object[][] HorseSalesByDay;
        public object[][] ContestVoteByDay;
        public object[][] Stats1;
        public object[][] Stats2;
        public object[][] Stats3;
        public object[][] Stats4;
        public object[][] Stats5;
        public object[][] Stats6;
        public object[][] Stats7;
        public object[][] Stats8;
        public object[][] Stats9;



        /// <summary>
        /// Only ten of the twenty-six fields are printed, so owner names, the vote count and Stats1
        /// to Stats9 are left out. The two arrays appear by type name, such as System.Object[][],
        /// and the decimals follow the current culture's number format.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[GetBreedingStatsResponse TotalTurnover={0}, TotalNumberOfSales={1}, TotalNumberOfContests={2}, TotalNumberOfLikes={3}, TotalNumberOfHorses={4}, MostPopularHorseOfTheWeekId={5}, MostExpensiveHorseOfTheWeekId={6}, MostExpensiveHorseOfTheWeekPriceSold={7}, HorseSalesByDay={8}, ContestVoteByDay={9}]", TotalTurnover, TotalNumberOfSales, TotalNumberOfContests, TotalNumberOfLikes, TotalNumberOfHorses, MostPopularHorseOfTheWeekId, MostExpensiveHorseOfTheWeekId, MostExpensiveHorseOfTheWeekPriceSold, HorseSalesByDay, ContestVoteByDay);
        }
    }
}
