/*
 * Reads and writes one contact's chat lines in the ChatMsg table. The id given to the constructor
 * fills ContactID on insert and filters every read. Lines come back in ID order, which is
 * insertion order because ID autoincrements.
 */
using System.Collections.Generic;
using HomeWorking.Models;

namespace HomeWorking.Universals.DBQuery
{
    /// <summary>
    /// 与一位联系人的聊天记录
    /// </summary>
    public class MicroMsg : DBBase
    {
        private readonly string contactId;

        public MicroMsg(string userId)
        {
            contactId = userId;
        }

        public void InsertMsg(ChatMsg msg)
        {
            // contactId, not msg.UserID, decides which chat the line belongs to; UserID records
            // who wrote it.
            Execute("INSERT INTO ChatMsg (ContactID, UserID, SendTime, Msg, MsgType) VALUES (@p0, @p1, @p2, @p3, @p4)", contactId, msg.UserID, msg.SendTime, msg.Msg, msg.MsgType);
        }

        /// <summary>
        /// 最后一条消息，没有则为 null
        /// </summary>
        public ChatMsg GetLatestChatMsg()
        {
            // The highest ID is the newest line, and LIMIT 1 returns at most one row.
            List<ChatMsg> msgs = Read("ORDER BY ID DESC LIMIT 1");
            return msgs.Count > 0 ? msgs[0] : null;
        }

        /// <summary>
        /// 全部消息，按先后顺序
        /// </summary>
        public List<ChatMsg> GetChatMsgs()
        {
            return Read("ORDER BY ID");
        }

        public void DeleteContactMessage(string userId)
        {
            // Deletes by the id passed in rather than by contactId, so this instance can clear any
            // contact's lines.
            Execute("DELETE FROM ChatMsg WHERE ContactID = @p0", userId);
        }

        private List<ChatMsg> Read(string order)
        {
            // order is appended after the WHERE clause, so callers pass only the ORDER BY and
            // LIMIT text.
            return Query("SELECT UserID, SendTime, Msg, MsgType FROM ChatMsg WHERE ContactID = @p0 " + order, reader => new ChatMsg
            {
                UserID = Text(reader, 0),
                SendTime = Text(reader, 1),
                Msg = Text(reader, 2),
                MsgType = Text(reader, 3)
            }, contactId);
        }
    }
}
