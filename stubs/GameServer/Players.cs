// Stand-in for the game's server (not available here): players, chats, pictures and game
// messages. Another player is a friend or blocked, not both. A chat keeps its members and
// messages; comment chats are attached to a competition, contest, course design or horse;
// pictures are kept under "playerId:guid".
using System;
using System.Collections.Generic;
using System.Linq;
using EvviTor;

namespace GameServer
{
	public partial class Server
	{
		readonly Dictionary<long, ChatInfo> chats = new Dictionary<long, ChatInfo>();
		readonly Dictionary<long, string> chatSubjects = new Dictionary<long, string>();
		readonly Dictionary<long, List<long>> chatMembers = new Dictionary<long, List<long>>();
		readonly List<ChatMessage> chatMessages = new List<ChatMessage>();
		readonly Dictionary<(long Chat, long Player), long> lastReadMessages = new Dictionary<(long, long), long>();
		readonly Dictionary<(long Chat, long Player), long> hiddenChats = new Dictionary<(long, long), long>();
		readonly Dictionary<string, byte[]> chatPictures = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		readonly List<(Message Message, int GameType)> gameMessages = new List<(Message, int)>();
		readonly HashSet<long> readGameMessages = new HashSet<long>();

		void AddPlayerOperations()
		{
			On<GetPlayerPortraitPictureRequest>("GetPlayerPortraitPicture", r => PlayerById(r.PlayerId).Portrait ?? new byte[0]);
			On<GetPlayersToChatRequest>("GetPlayersToChat", r => new GetPlayersToChatResponse {
				Players = Page(players.Values.Where(p => p != me).OrderBy(p => !me.Friends.Contains(p.Id)).ThenBy(p => p.Name).Select(p => {
					var info = p.Info();
					info.Played = me.Friends.Contains(p.Id);
					info.Invited = me.Blocked.Contains(p.Id);
					return info;
				}), r.Filter, p => p.DisplayName)
			});
			On<FriendPlayersRequest>("FriendPlayers", r => {
				var friends = (r.PlayerIdsToMakeFriends ?? new long[0]).Where(players.ContainsKey).ToArray();
				me.Friends.UnionWith(friends);
				me.Blocked.ExceptWith(friends);
				return new FriendPlayersResponse();
			});
			On<UnfriendPlayersRequest>("UnfriendPlayers", r => {
				me.Friends.ExceptWith(r.PlayerIdsToUnfriend ?? new long[0]);
				return new UnfriendPlayersResponse();
			});
			On<BlockPlayerRequest>("BlockPlayer", r => {
				me.Blocked.Add(PlayerById(r.PlayerIdToBlock).Id);
				me.Friends.Remove(r.PlayerIdToBlock);
				return new BlockPlayerResponse();
			});
			On<UnblockPlayerRequest>("UnblockPlayer", r => {
				me.Blocked.Remove(r.PlayerIdToUnblock);
				return new UnblockPlayerResponse();
			});
			On<CreateChatRequest>("CreateChat", CreateChat);
			On<AddPlayersToChatRequest>("AddPlayersToChat", r => {
				var members = chatMembers[Chat(r.ChatId, true).Id];
				var added = (r.PlayerIds ?? new long[0]).Distinct().Where(id => players.ContainsKey(id) && !members.Contains(id) && !players[id].Blocked.Contains(me.Id)).ToArray();
				members.AddRange(added);
				return new AddPlayersToChatResponse { AddedPlayerIds = added };
			});
			On<AddMessageToChatRequest>("AddMessageToChat", r => {
				var chat = Chat(r.ChatId, chats.ContainsKey(r.ChatId) && chats[r.ChatId].Private);
				if (!chatMembers[chat.Id].Contains(me.Id)) {
					chatMembers[chat.Id].Add(me.Id);
				}
				var message = new ChatMessage { Id = NewId(), ChatId = chat.Id, PlayerId = me.Id, PlayerDisplayName = me.Name, Message = r.Message, DateTimeSent = Now, OtherInfo = r.OtherInfo };
				chatMessages.Add(message);
				chat.LastMessageId = message.Id;
				chat.LastMessageDateTime = message.DateTimeSent;
				chat.LastMessage = message.Message;
				chat.NumMessages++;
				lastReadMessages[(chat.Id, me.Id)] = message.Id;
				return new AddMessageToChatResponse { MessageId = message.Id };
			});
			On<DeleteChatMessageRequest>("DeleteChatMessage", r => {
				var message = chatMessages.FirstOrDefault(m => m.Id == r.MessageId);
				if (message == null || message.PlayerId != me.Id && chats[message.ChatId].CreatedByPlayerId != me.Id) {
					throw Fail("You cannot delete this message.");
				}
				chatMessages.Remove(message);
				chats[message.ChatId].NumMessages--;
				return new DeleteChatMessageResponse();
			});
			On<GetChatMessagesRequest>("GetChatMessages", r => {
				var chat = Chat(r.ChatId, chats.ContainsKey(r.ChatId) && chats[r.ChatId].Private);
				lastReadMessages[(chat.Id, me.Id)] = chat.LastMessageId;
				return new GetChatMessagesResponse {
					ChatMessages = Page(chatMessages.Where(m => m.ChatId == chat.Id && m.Id >= r.startMessageId), r.Filter, m => m.Message),
					MaxMessageId = chat.LastMessageId
				};
			});
			On<GetPlayerChatsRequest>("GetPlayerChats", r => new GetPlayerChatsResponse {
				Chats = ChatList(c => c.ChatType == r.ChatType && chatMembers[c.Id].Contains(me.Id) && Shown(c), r.Filter)
			});
			On<GetPublicDiscussionChatsRequest>("GetPublicConversationChats", r => new GetPublicDiscussionChatsResponse {
				Chats = ChatList(c => c.ChatType == ChatTypes.PublicDiscussion, r.Filter)
			});
			On<RemoveChatFromPlayerUIRequest>("RemoveChatFromPlayerUI", r => {
				var chat = Chat(r.ChatId, false);
				hiddenChats[(chat.Id, me.Id)] = chat.LastMessageId;
				return new RemoveChatFromPlayerUIResponse();
			});
			On<GetAttachedChatIdsRequest>("GetAttachedChatIds", r => new GetAttachedChatIdsResponse {
				Info = (r.RequestedInfo ?? new AttachedChatIdInfo[0]).Select(i => {
					var info = Copy<AttachedChatIdInfo>(i);
					var chat = AttachedChat(i.ChatType, i.LongId, i.GuidId);
					info.ChatId = chat != null ? chat.Id : 0;
					info.NumChatMessages = chat != null ? chat.NumMessages : 0;
					return info;
				}).ToArray()
			});
			On<UploadPlayerChatPictureRequest>("UploadPlayerChatPicture", r => {
				var guid = Guid.NewGuid().ToString();
				chatPictures[me.Id + ":" + guid] = r.PictureBytes;
				return new UploadPlayerChatPictureResponse { PictureEmbedString = string.Format(ApiConstants.CHAT_PICTURE_EMBED_FORMAT, me.Id, guid) };
			});
			On<GetPlayerChatPictureRequest>("GetPlayerChatPicture", r => {
				byte[] picture;
				return chatPictures.TryGetValue(r.PictureEmbedId ?? "", out picture) ? picture : new byte[0];
			});
			On<GetPlayerEmoticonPictureIdsRequest>("GetPlayerEmoticonPictureIds", r => new GetPlayerEmoticonPictureIdsResponse {
				EmoticonPictureIds = me.EmoticonPictureIds.ToArray(), PlayerId = me.Id
			});
			On<SetPlayerEmoticonPictureIdRequest>("SetPlayerEmoticonPictureId", r => {
				if (r.EmoticonId < 0 || r.EmoticonId >= me.EmoticonPictureIds.Length || !chatPictures.ContainsKey(me.Id + ":" + r.PictureId)) {
					throw Fail("No such emoticon or picture.");
				}
				me.EmoticonPictureIds[r.EmoticonId] = r.PictureId;
				return new SetPlayerEmoticonPictureIdResponse();
			});
			On<GetGameMessagesRequest>("GetGameMessages", r => {
				var list = MyGameMessages(r.GameType, r.NewMessagesOnly);
				readGameMessages.UnionWith(list.Select(m => m.Id));
				return new GetGameMessagesResponse { Messages = list };
			});
			On<GetGameMessagesCountRequest>("GetGameMessagesCount", r => new GetGameMessagesCountResponse {
				MessagesCount = MyGameMessages(r.GameType, r.NewMessagesOnly).Length
			});
		}

		object CreateChat(CreateChatRequest r)
		{
			bool comments = r.ChatType != ChatTypes.PrivateConversation && r.ChatType != ChatTypes.PublicDiscussion;
			var chat = comments ? AttachedChat(r.ChatType, r.LongId, r.GuidId) : null;
			if (chat == null) {
				chat = new ChatInfo {
					Id = NewId(), Title = r.Title, CreatedByPlayerId = me.Id, CreatedByPlayerDisplayName = me.Name, CreatedDateTime = Now,
					Private = r.ChatType == ChatTypes.PrivateConversation, ChatType = r.ChatType, LastMessageDateTime = Now, OtherInfo = r.OtherInfo
				};
				chats[chat.Id] = chat;
				chatMembers[chat.Id] = new List<long> { me.Id };
				if (comments) {
					chatSubjects[chat.Id] = Subject(r.LongId, r.GuidId);
				}
			}
			return new CreateChatResponse { ChatId = chat.Id };
		}

		ChatInfo Chat(long id, bool membersOnly)
		{
			ChatInfo chat = Stored(chats, id, "chat");
			if (membersOnly && !chatMembers[id].Contains(me.Id)) {
				throw Fail("You are not in this chat.");
			}
			return chat;
		}

		static string Subject(long longId, string guidId)
		{
			return string.IsNullOrEmpty(guidId) ? longId.ToString() : guidId.ToLowerInvariant();
		}

		ChatInfo AttachedChat(ChatTypes type, long longId, string guidId)
		{
			var subject = Subject(longId, guidId);
			return chats.Values.FirstOrDefault(c => c.ChatType == type && chatSubjects.ContainsKey(c.Id) && chatSubjects[c.Id] == subject);
		}

		bool Shown(ChatInfo c)
		{
			long hiddenAt;
			return !hiddenChats.TryGetValue((c.Id, me.Id), out hiddenAt) || c.LastMessageId > hiddenAt;
		}

		ChatInfo[] ChatList(Func<ChatInfo, bool> where, ResultSetFilter filter)
		{
			return Page(chats.Values.Where(where).OrderByDescending(c => c.LastMessageDateTime), filter, c => c.Title).Select(c => {
				var info = Copy<ChatInfo>(c);
				info.Players = chatMembers[c.Id].Select(id => players[id].Info()).ToArray();
				info.ShowChatInPlayerUI = Shown(c);
				long read;
				info.LastReadMessageId = lastReadMessages.TryGetValue((c.Id, me.Id), out read) ? read : 0;
				return info;
			}).ToArray();
		}

		void SendGameMessage(long to, int gameType, string action, long parameter, string text)
		{
			gameMessages.Add((new Message { Id = NewId(), ToPlayerId = to, ContentText = text, Action = action, Parameter = parameter.ToString(), DateTimeSent = Now }, gameType));
		}

		Message[] MyGameMessages(int gameType, bool newOnly)
		{
			return gameMessages.Where(m => m.Message.ToPlayerId == me.Id && m.GameType == gameType && (!newOnly || !readGameMessages.Contains(m.Message.Id)))
				.Select(m => m.Message).OrderByDescending(m => m.DateTimeSent).ToArray();
		}
	}
}
