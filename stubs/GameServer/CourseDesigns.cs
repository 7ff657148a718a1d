// Stand-in for the game's server (not available here): course designs. An upload is stored with
// its file and preview under the design's GUID; the owner's list shows it, and other players see
// it in the public list when it is offered to all to play or download.
using System;
using System.Collections.Generic;
using System.Linq;
using EvviTor;

namespace GameServer
{
	public partial class Server
	{
		readonly Dictionary<string, CourseDesignExtendedInfo2> designs = new Dictionary<string, CourseDesignExtendedInfo2>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, byte[]> designFiles = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<(string Design, long Player), CourseDesignRating> designRatings = new Dictionary<(string, long), CourseDesignRating>();

		void AddCourseDesignOperations()
		{
			On<UploadCourseDesignRequest>("UploadCourseDesign", UploadCourseDesign);
			On<DownloadCourseDesignRequest>("DownloadCourseDesign", r => {
				Design(r.Id).DownloadCount++;
				return new DownloadCourseDesignResponse { CourseDesignXml = designFiles[r.Id] };
			});
			On<GetMyCourseDesignsListRequest>("GetMyCourseDesignsList2", r => new GetMyCourseDesignsListResponse2 {
				courseDesignsInfo = DesignList(designs.Values.Where(d => d.CreatedByPlayerId == me.Id && OfType(d.TypeId, r.CourseDesignType)), r.SearchString, r.PageIndex, r.NumRowsPerPage, r.IncludePreviewBytes)
			});
			On<GetPublicCourseDesignsListRequest>("GetPublicCourseDesignsList2", r => new GetPublicCourseDesignsListResponse2 {
				courseDesignsInfo = DesignList(designs.Values.Where(d => (d.AvailableForAllToPlay || d.AvailableForAllToDownload) && OfType(d.TypeId, r.CourseDesignType)
					&& (!r.CreatedByOtherPlayersOnly || d.CreatedByPlayerId != me.Id)
					&& (!r.AvailableForAllToDownloadOnly || d.AvailableForAllToDownload)), r.SearchString, r.PageIndex, r.NumRowsPerPage, r.IncludePreviewBytes)
			});
			On<GetCourseDesignPreviewRequest>("GetCourseDesignPreview", r => Design(r.Id).PreviewBytes ?? new byte[0]);
			On<DeleteCourseDesignRequest>("DeleteCourseDesign", r => {
				var design = MyDesign(r.Id);
				if (competitions.Values.Any(c => string.Equals(c.CourseDesignId, design.Id, StringComparison.OrdinalIgnoreCase))) {
					throw Fail("The course design is used by a competition.");
				}
				designs.Remove(r.Id);
				designFiles.Remove(r.Id);
				return new DeleteCourseDesignResponse();
			});
			On<RateCourseDesignRequest>("RateCourseDesign", r => {
				var design = Design(r.Id);
				designRatings[(design.Id, me.Id)] = r.Rating;
				var ratings = designRatings.Where(x => x.Key.Design == design.Id).Select(x => x.Value).ToList();
				design.RatingsCount = ratings.Count(x => x.Rating > 0);
				design.Rating = design.RatingsCount == 0 ? 0 : (decimal)ratings.Where(x => x.Rating > 0).Average(x => x.Rating);
				design.FlaggedAsInappropriate = ratings.Any(x => x.FlaggedAsInappropriate);
				return new RateCourseDesignResponse();
			});
		}

		object UploadCourseDesign(UploadCourseDesignRequest r)
		{
			Guid guid;
			if (r.info == null || !Guid.TryParse(r.info.Id, out guid)) {
				throw Fail("The course design has no id.");
			}
			CourseDesignExtendedInfo2 old;
			if (designs.TryGetValue(r.info.Id, out old) && old.CreatedByPlayerId != me.Id) {
				throw Fail("The course design belongs to another player.");
			}
			var design = Copy<CourseDesignExtendedInfo2>(r.info);
			design.CreatedByPlayerId = me.Id;
			design.CreatedByPlayerName = me.Name;
			design.DateCreated = old != null ? old.DateCreated : Now;
			design.DateModified = Now;
			design.PreviewBytes = r.PreviewBytes;
			if (old != null) {
				design.DownloadCount = old.DownloadCount;
				design.Rating = old.Rating;
				design.RatingsCount = old.RatingsCount;
			}
			designs[design.Id] = design;
			designFiles[design.Id] = r.CourseDesignXml;
			return new UploadCourseDesignResponse { Success = true };
		}

		/// <summary>Type 0 is CourseDesignTypes.Any (= All): every type.</summary>
		static bool OfType(int typeId, int requested)
		{
			return requested == 0 || typeId == requested;
		}

		CourseDesignExtendedInfo2 Design(string id)
		{
			return Stored(designs, id, "course design");
		}

		CourseDesignExtendedInfo2 MyDesign(string id)
		{
			var design = Design(id);
			if (design.CreatedByPlayerId != me.Id) {
				throw Fail("The course design belongs to another player.");
			}
			return design;
		}

		CourseDesignExtendedInfo2[] DesignList(IEnumerable<CourseDesignExtendedInfo2> list, string search, int pageIndex, int rowsPerPage, bool includePreviewBytes)
		{
			var filter = new ResultSetFilter { SearchString = search, PageIndex = pageIndex, NumRowsPerPage = rowsPerPage };
			return Page(list.OrderByDescending(d => d.DateModified), filter, d => d.Name).Select(d => {
				var info = Copy<CourseDesignExtendedInfo2>(d);
				var chat = AttachedChat(ChatTypes.CourseDesignComments, 0, d.Id);
				info.ChatId = chat != null ? chat.Id : 0;
				info.NumChatMessages = chat != null ? chat.NumMessages : 0;
				info.LockedForCompetitionId = competitions.Values.Where(c => string.Equals(c.CourseDesignId, d.Id, StringComparison.OrdinalIgnoreCase)).Select(c => c.Id).FirstOrDefault();
				info.PreviewBytes = includePreviewBytes ? d.PreviewBytes : null;
				return info;
			}).ToArray();
		}
	}
}
