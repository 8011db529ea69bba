using System.Collections.Generic;
using HomeWorking.Models;
using Microsoft.Data.Sqlite;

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
            List<SysMsg> msgs = new List<SysMsg>();
            using (SqliteCommand command = Command("SELECT MsgType, Msg, AuthorityDetails, MsgTime FROM SysMsg ORDER BY ID"))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    msgs.Add(new SysMsg
                    {
                        MsgType = Text(reader, 0),
                        Msg = Text(reader, 1),
                        AuthorityDetails = Text(reader, 2),
                        MsgTime = Text(reader, 3)
                    });
                }
            }
            return msgs;
        }
    }
}
