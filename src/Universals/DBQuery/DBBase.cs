/*
 * Base of the table classes. Each instance opens its own SQLite connection to HomeWorking.db in
 * the user data directory, creates any missing tables, and closes the connection on Dispose.
 * Subclasses go through Command, Execute or Query, and the values they pass become @p0, @p1 and so
 * on, in order. The static constructor loads the native SQLite library and sets the provider once,
 * before any connection is made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Data.Sqlite;

namespace HomeWorking.Universals.DBQuery
{
    /// <summary>
    /// 本地数据库：用户数据目录下的 HomeWorking.db；连接随对象打开，Dispose 时关闭
    /// </summary>
    public abstract class DBBase : IDisposable
    {
        /// <summary>
        /// Every statement uses IF NOT EXISTS, so running this on each construction leaves existing
        /// tables and rows unchanged.
        /// </summary>
        private const string Schema = @"
CREATE TABLE IF NOT EXISTS StartUser (ID INTEGER PRIMARY KEY, Account TEXT, Pwd TEXT, RememberPwd INTEGER NOT NULL DEFAULT 0, Auto INTEGER NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS ChatMsg (ID INTEGER PRIMARY KEY AUTOINCREMENT, ContactID TEXT NOT NULL, UserID TEXT, SendTime TEXT, Msg TEXT, MsgType TEXT);
CREATE TABLE IF NOT EXISTS ChatContacts (MemberID TEXT PRIMARY KEY, IsUnread TEXT, UpdateTime INTEGER NOT NULL);
CREATE TABLE IF NOT EXISTS SysMsg (ID INTEGER PRIMARY KEY AUTOINCREMENT, MsgType TEXT, Msg TEXT, AuthorityDetails TEXT, MsgTime TEXT);";

        private readonly SqliteConnection connection;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibrary(string path);

        static DBBase()
        {
            // .NET Framework does not look into runtimes\win-*\native by itself, so the native
            // library is loaded from there before the provider imports it by name.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // The folder follows the process bitness, so a 32-bit process loads the win-x86
                // copy and a 64-bit one the win-x64 copy.
                LoadLibrary(Path.Combine(Utility.BaseDir, "runtimes", Environment.Is64BitProcess ? "win-x64" : "win-x86", "native", "e_sqlite3.dll"));
            }
            SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_e_sqlite3());
        }

        protected DBBase()
        {
            // AppDataBaseDir creates the folder when it is read. SQLite creates the file on Open
            // when it is absent.
            connection = new SqliteConnection("Data Source=" + Path.Combine(Utility.AppDataBaseDir, "HomeWorking.db"));
            connection.Open();
            // The schema runs on every new instance, so a fresh database has its tables before the
            // first query.
            Execute(Schema);
        }

        /// <summary>
        /// A command whose values are the parameters @p0, @p1, ...
        /// </summary>
        protected SqliteCommand Command(string sql, params object[] values)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                // Parameters are named by position: Command("... @p0 ... @p1", a, b) binds a to
                // @p0 and b to @p1. A null value is sent as DBNull.Value, which stores SQL NULL.
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }

        /// <summary>
        /// The rows the query gives, each made by read.
        /// </summary>
        protected List<T> Query<T>(string sql, Func<SqliteDataReader, T> read, params object[] values)
        {
            List<T> rows = new List<T>();
            using (SqliteCommand command = Command(sql, values))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                // All rows are read into the list before the reader and command are disposed, so
                // the returned list does not depend on the connection.
                while (reader.Read())
                {
                    rows.Add(read(reader));
                }
            }
            return rows;
        }

        protected void Execute(string sql, params object[] values)
        {
            using (SqliteCommand command = Command(sql, values))
            {
                command.ExecuteNonQuery();
            }
        }

        protected static string Text(SqliteDataReader reader, int column)
        {
            // Returns null for a NULL column where GetString would throw.
            return reader.IsDBNull(column) ? null : reader.GetString(column);
        }

        public void Dispose()
        {
            connection.Dispose();
        }
    }
}
