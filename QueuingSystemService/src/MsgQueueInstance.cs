/*
 * Stores topic-channel notifications in a SQLite file and moves each one through status 0, 1 and
 * 2. Push inserts a message and hands it to the WebSocket server when one exists. Query and Pull
 * read messages of one status, oldest first. Acknowledge and Commit advance the status, and Lags
 * counts what is still below 2. Each call opens its own connection, and values bind to the
 * positional parameters @p0, @p1 and so on.
 */
using QueuingSystemSDK;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SQLite;
using System.IO;

namespace QueuingSystemService
{
    /// <summary>
    /// 消息队列，保存在 SQLite（appSettings MsgQueueDB）中。status：0 未消费，1 已确认，2 已提交
    /// </summary>
    public static class MsgQueueInstance
    {
        private static readonly string connectionString;

        static MsgQueueInstance()
        {
            // A relative MsgQueueDB path is resolved against the application base folder. A
            // missing setting makes Path.Combine throw, which fails type initialization.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["MsgQueueDB"]);
            connectionString = new SQLiteConnectionStringBuilder { DataSource = file }.ConnectionString;
            // The table is created on first use of the type, so the class works against an empty
            // file.
            Execute("CREATE TABLE IF NOT EXISTS notification (guid TEXT PRIMARY KEY, topic TEXT, channel TEXT, command TEXT, data TEXT, time INTEGER, status INTEGER)");
        }

        private static SQLiteCommand Command(SQLiteConnection connection, string sql, object[] values)
        {
            var command = new SQLiteCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                // Parameters are named by position, so values must follow the @pN order in the
                // SQL. Null is stored as empty text, which keeps the GetString reads in Query from
                // meeting NULL.
                command.Parameters.AddWithValue("@p" + i, values[i] ?? "");
            }
            return command;
        }

        private static int Execute(string sql, params object[] values)
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                return Command(connection, sql, values).ExecuteNonQuery();
            }
        }

        public static List<Notification> Query(string topic, string channel, int status)
        {
            var list = new List<Notification>();
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                // Ties in time, such as two pushes in the same millisecond, are broken by rowid.
                var reader = Command(connection, "SELECT guid, topic, channel, command, data, time, status FROM notification WHERE topic = @p0 AND channel = @p1 AND status = @p2 ORDER BY time, rowid", new object[] { topic, channel, status }).ExecuteReader();
                while (reader.Read())
                {
                    list.Add(new Notification
                    {
                        guid = reader.GetString(0),
                        topic = reader.GetString(1),
                        channel = reader.GetString(2),
                        command = reader.GetString(3),
                        data = reader.GetString(4),
                        time = reader.GetInt64(5),
                        status = reader.GetInt32(6)
                    });
                }
            }
            return list;
        }

        public static Notification Pull(string topic, string channel, int status)
        {
            var list = Query(topic, channel, status);
            // Loads every matching message and returns the oldest, or null when there is none.
            return list.Count > 0 ? list[0] : null;
        }

        public static Notification Push(string topic, string channel, string command, string data)
        {
            // time is milliseconds since the Unix epoch, which is what Query orders by.
            var notification = new Notification
            {
                guid = Guid.NewGuid().ToString(),
                topic = topic ?? "",
                channel = channel ?? "",
                command = command ?? "",
                data = data ?? "",
                time = DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                status = 0
            };
            Execute("INSERT INTO notification (guid, topic, channel, command, data, time, status) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 0)",
                notification.guid, notification.topic, notification.channel, notification.command, notification.data, notification.time);
            // When QueuingService.WebSocket is null, the message is only stored.
            QueuingService.WebSocket?.AddPushQueue(notification);
            return notification;
        }

        public static int Acknowledge(string guid)
        {
            // Only moves status 0 to 1. Returns 0 for an unknown guid or for a message already
            // past 0.
            return Execute("UPDATE notification SET status = 1 WHERE guid = @p0 AND status = 0", guid);
        }

        public static int Commit(string guid)
        {
            // Moves status 0 or 1 to 2 and returns 1 just once per message. DefaultCommands.commit
            // clears the push cache only on that 1.
            return Execute("UPDATE notification SET status = 2 WHERE guid = @p0 AND status < 2", guid);
        }

        public static int CommitAll(string topic, string channel)
        {
            // Commits every pending message of the topic-channel pair and returns how many rows
            // changed.
            return Execute("UPDATE notification SET status = 2 WHERE topic = @p0 AND channel = @p1 AND status < 2", topic, channel);
        }

        /// <summary>
        /// 各主题-频道未提交的消息数
        /// </summary>
        public static List<NotificationLag> Lags()
        {
            var list = new List<NotificationLag>();
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                // Counts statuses 0 and 1; pairs with nothing pending do not appear.
                var reader = Command(connection, "SELECT topic, channel, COUNT(1) FROM notification WHERE status < 2 GROUP BY topic, channel ORDER BY topic, channel", new object[0]).ExecuteReader();
                while (reader.Read())
                {
                    list.Add(new NotificationLag { topic = reader.GetString(0), channel = reader.GetString(1), lag = reader.GetInt32(2) });
                }
            }
            return list;
        }
    }
}
