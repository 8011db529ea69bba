/*
 * Appends system messages to the SysMsg table and returns all of them oldest first, by
 * autoincrement ID. Any field may come back as null.
 */
using System.Collections.Generic;
using HomeWorking.Models;

namespace HomeWorking.Universals.DBQuery
{
    /// <summary>
    /// 系统消息
    /// </summary>
    public class SysInfo : DBBase
    {
        public void InsertMsg(SysMsg msg)
        {
            Execute("INSERT INTO SysMsg (MsgType, Msg, AuthorityDetails, MsgTime) VALUES (@p0, @p1, @p2, @p3)", msg.MsgType, msg.Msg, msg.AuthorityDetails, msg.MsgTime);
        }

        /// <summary>
        /// 全部系统消息，按先后顺序
        /// </summary>
        public List<SysMsg> GetSysMsgs()
        {
            return Query("SELECT MsgType, Msg, AuthorityDetails, MsgTime FROM SysMsg ORDER BY ID", reader => new SysMsg
            {
                MsgType = Text(reader, 0),
                Msg = Text(reader, 1),
                AuthorityDetails = Text(reader, 2),
                MsgTime = Text(reader, 3)
            });
        }
    }
}
