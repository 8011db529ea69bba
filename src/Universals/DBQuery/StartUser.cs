/*
 * Stores the remembered sign-in in a single StartUser row with ID 1. GetStartUserInfo copies that
 * row into the properties and leaves them unchanged when no row exists yet. Each Update method
 * upserts only its own columns, so the calls can come in any order and still build up one row.
 */
using Microsoft.Data.Sqlite;

namespace HomeWorking.Universals.DBQuery
{
    /// <summary>
    /// 记住的登录信息（最后一位用户）
    /// </summary>
    public class StartUser : DBBase
    {
        public string Account { get; set; }

        /// <summary>
        /// 加密后的密码
        /// </summary>
        public string Pwd { get; set; }

        public int RememberPwd { get; set; }

        public int Auto { get; set; }

        public void GetStartUserInfo()
        {
            using (SqliteCommand command = Command("SELECT Account, Pwd, RememberPwd, Auto FROM StartUser WHERE ID = 1"))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    Account = Text(reader, 0);
                    Pwd = Text(reader, 1);
                    // GetInt32 can read these columns directly because RememberPwd and Auto are
                    // NOT NULL DEFAULT 0. A row created by UpdateUser alone still holds 0 in both.
                    RememberPwd = reader.GetInt32(2);
                    Auto = reader.GetInt32(3);
                }
            }
        }

        public void UpdateUser(string account, string pwd)
        {
            // excluded holds the values of the insert that conflicted, so an existing row keeps
            // its RememberPwd and Auto.
            Execute("INSERT INTO StartUser (ID, Account, Pwd) VALUES (1, @p0, @p1) ON CONFLICT(ID) DO UPDATE SET Account = excluded.Account, Pwd = excluded.Pwd", account, pwd);
        }

        public void UpdateAuto(int auto)
        {
            Execute("INSERT INTO StartUser (ID, Auto) VALUES (1, @p0) ON CONFLICT(ID) DO UPDATE SET Auto = excluded.Auto", auto);
        }

        public void UpdateRememberPwd(int rememberPwd)
        {
            Execute("INSERT INTO StartUser (ID, RememberPwd) VALUES (1, @p0) ON CONFLICT(ID) DO UPDATE SET RememberPwd = excluded.RememberPwd", rememberPwd);
        }
    }
}
