/*
 * Keeps the recent-chat list in the ChatContacts table: one row per MemberID, with an unread flag
 * and an ordering number. Adding a chat and moving it to the top both give it NextTime, one more
 * than the largest UpdateTime so far. GetChatContacts reads the rows highest number first.
 */
using System.Collections.Generic;
using HomeWorking.Models;

namespace HomeWorking.Universals.DBQuery
{
    /// <summary>
    /// 最近聊天列表；UpdateTime 越大越靠前
    /// </summary>
    public class ChatContacts : DBBase
    {
        /// <summary>
        /// The subquery is evaluated inside each statement. An empty table gives 0 + 1 = 1; with
        /// rows at 3 and 7 the next value is 8.
        /// </summary>
        private const string NextTime = "(SELECT IFNULL(MAX(UpdateTime), 0) + 1 FROM ChatContacts)";

        public void InsertContactInfo(ContactInfo ci)
        {
            // INSERT OR REPLACE on the MemberID primary key overwrites an existing row, so
            // re-adding a chat also moves it to the top. A null IsUnread is stored as "0".
            Execute("INSERT OR REPLACE INTO ChatContacts (MemberID, IsUnread, UpdateTime) VALUES (@p0, @p1, " + NextTime + ")", ci.MemberID, ci.IsUnread ?? "0");
        }

        public void DeleteContactInfo(string uid)
        {
            Execute("DELETE FROM ChatContacts WHERE MemberID = @p0", uid);
        }

        /// <summary>
        /// 置顶
        /// </summary>
        public void UpdateUpdateTime(string uid)
        {
            Execute("UPDATE ChatContacts SET UpdateTime = " + NextTime + " WHERE MemberID = @p0", uid);
        }

        public void UpdateUnread(string uid, string state)
        {
            Execute("UPDATE ChatContacts SET IsUnread = @p1 WHERE MemberID = @p0", uid, state);
        }

        /// <summary>
        /// 最近的在前，各带 MemberID 与 IsUnread
        /// </summary>
        public List<ContactInfo> GetChatContacts()
        {
            return Query("SELECT MemberID, IsUnread FROM ChatContacts ORDER BY UpdateTime DESC", reader => new ContactInfo
            {
                MemberID = reader.GetString(0),
                IsUnread = Text(reader, 1)
            });
        }
    }
}
