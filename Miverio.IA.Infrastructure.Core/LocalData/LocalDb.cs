/*
 * Gives the local data service one SQLite database. Run takes a process-wide lock, opens a fresh
 * connection, hands the work a Session over one transaction and commits only when the work
 * returns; Execute, Query and First wrap a single statement in such a run. ToDb and FromDb convert
 * values both ways so times, flags and enums round-trip through text or integers, and
 * Session.Query and Save map columns to properties by name.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Miverio.IA.Infrastructure.Core.LocalData
{
    /// <summary>
    /// BrainMap.db (FileAndFolderConstants.LocalApplicationDBPath) through the "System.Data.Sqlite"
    /// provider that ApplicationHelper.Prepare registers. The schema Db\update.sql of the template
    /// folder is applied the first time a database file is opened in a run. Values always go in as
    /// parameters: @p0, @p1, ... in the order given.
    /// </summary>
    internal static class LocalDb
    {
        /// <summary>
        /// Fixed-width invariant text: stored times sort and compare as strings in time order, and
        /// FromDb parses exactly this shape.
        /// </summary>
        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss.fffffff";
        /// <summary>
        /// Serializes every Run, so one connection is open at a time; Prepared is touched only
        /// under this lock.
        /// </summary>
        private static readonly object Gate = new object();
        private static readonly HashSet<string> Prepared = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Only ArgumentException is caught, which is what GetFactory throws for an unknown
        /// invariant name.
        /// </summary>
        private static DbProviderFactory Factory()
        {
            try
            {
                return DbProviderFactories.GetFactory("System.Data.Sqlite");
            }
            catch (ArgumentException)
            {
                // Not registered (a run that skipped Prepare): the same provider, taken directly.
                return System.Data.SQLite.SQLiteFactory.Instance;
            }
        }

        private static DbConnection Open()
        {
            string path = FileAndFolderConstants.LocalApplicationDBPath;
            // SQLite creates a missing database file but not its folder.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            DbConnection connection = Factory().CreateConnection();
            connection.ConnectionString = "Data Source=" + path;
            connection.Open();
            // Add returns false once the path is recorded, so update.sql runs only on the first
            // open of each path in a process, sent as one multi-statement command.
            if (Prepared.Add(path))
            {
                string schema = Path.Combine(FileAndFolderConstants.CommonDataDBPath, "update.sql");
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = File.ReadAllText(schema);
                    command.ExecuteNonQuery();
                }
            }
            return connection;
        }

        /// <summary>
        /// Runs the work on one connection inside one transaction, one caller at a time.
        /// </summary>
        public static T Run<T>(Func<Session, T> work)
        {
            lock (Gate)
            {
                using (DbConnection connection = Open())
                using (DbTransaction transaction = connection.BeginTransaction())
                {
                    // If work throws, Commit is skipped and disposing the transaction rolls back
                    // every statement of the run.
                    T result = work(new Session(connection, transaction));
                    transaction.Commit();
                    return result;
                }
            }
        }

        public static void Run(Action<Session> work)
        {
            Run(s => { work(s); return 0; });
        }

        public static int Execute(string sql, params object[] args) => Run(s => s.Execute(sql, args));

        public static List<T> Query<T>(string sql, params object[] args) where T : new() => Run(s => s.Query<T>(sql, args));

        /// <summary>
        /// All matching rows are read before the first is taken, hence the LIMIT 1 in callers.
        /// </summary>
        public static T First<T>(string sql, params object[] args) where T : class, new() => Query<T>(sql, args).FirstOrDefault();

        public static object ToDb(object value)
        {
            switch (value)
            {
                case null:
                    return DBNull.Value;
                case DateTime time:
                    // MinValue goes in as NULL, and FromDb turns NULL back into default(DateTime),
                    // which is MinValue, so unset times round-trip.
                    return time == DateTime.MinValue ? (object)DBNull.Value : time.ToString(TimeFormat, CultureInfo.InvariantCulture);
                case bool flag:
                    return flag ? 1 : 0;
                case Enum e:
                    return Convert.ToInt64(e);
                default:
                    return value;
            }
        }

        /// <summary>
        /// NULL becomes the default for non-nullable value types (0, false, DateTime.MinValue) and
        /// null otherwise, Nullable&lt;T&gt; included. Other values convert to the underlying type:
        /// times are parsed strictly from TimeFormat (other text throws FormatException), integers
        /// become bool by nonzero, and the rest go through Convert.ChangeType, so a stored Int64 5
        /// fills an int as 5.
        /// </summary>
        public static object FromDb(object value, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull)
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            if (target == typeof(DateTime))
            {
                return DateTime.ParseExact(Convert.ToString(value, CultureInfo.InvariantCulture), TimeFormat, CultureInfo.InvariantCulture);
            }
            if (target == typeof(bool))
            {
                return Convert.ToInt64(value) != 0;
            }
            if (target == typeof(byte[]) || target == typeof(string))
            {
                return target == typeof(string) ? Convert.ToString(value, CultureInfo.InvariantCulture) : value;
            }
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        public static string InList(int from, int count)
        {
            return string.Join(",", Enumerable.Range(from, count).Select(i => "@p" + i));
        }

        internal class Session
        {
            private readonly DbConnection connection;
            private readonly DbTransaction transaction;

            public Session(DbConnection connection, DbTransaction transaction)
            {
                this.connection = connection;
                this.transaction = transaction;
            }

            private DbCommand Command(string sql, object[] args)
            {
                DbCommand command = connection.CreateCommand();
                // Each command joins the run's transaction, so it commits or rolls back with the
                // rest of the run.
                command.Transaction = transaction;
                command.CommandText = sql;
                for (int i = 0; i < args.Length; i++)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@p" + i;
                    parameter.Value = ToDb(args[i]);
                    command.Parameters.Add(parameter);
                }
                return command;
            }

            public int Execute(string sql, params object[] args)
            {
                using (DbCommand command = Command(sql, args))
                {
                    return command.ExecuteNonQuery();
                }
            }

            public object Scalar(string sql, params object[] args)
            {
                using (DbCommand command = Command(sql, args))
                {
                    return command.ExecuteScalar();
                }
            }

            /// <summary>
            /// Each row becomes a T whose properties take the columns of the same name (any case).
            /// </summary>
            public List<T> Query<T>(string sql, params object[] args) where T : new()
            {
                var rows = new List<T>();
                using (DbCommand command = Command(sql, args))
                using (DbDataReader reader = command.ExecuteReader())
                {
                    // Properties are looked up once per result set from the column names, aliases
                    // included; a column with no writable property is skipped and that property
                    // keeps its default.
                    var properties = Enumerable.Range(0, reader.FieldCount)
                        .Select(i => typeof(T).GetProperty(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase))
                        .ToArray();
                    while (reader.Read())
                    {
                        T row = new T();
                        for (int i = 0; i < properties.Length; i++)
                        {
                            if (properties[i] != null && properties[i].CanWrite)
                            {
                                properties[i].SetValue(row, FromDb(reader.GetValue(i), properties[i].PropertyType));
                            }
                        }
                        rows.Add(row);
                    }
                }
                return rows;
            }

            /// <summary>
            /// INSERT OR REPLACE of the named properties of item into the columns of the same names.
            /// </summary>
            public void Save(string table, object item, params string[] columns)
            {
                // Values follow the order of columns, so columns[i] binds to @pi; each name must
                // be a public property of item.
                var values = columns.Select(c => item.GetType().GetProperty(c).GetValue(item)).ToArray();
                // On a key conflict INSERT OR REPLACE deletes the old row and inserts a new one,
                // so columns not listed revert to their defaults.
                Execute($"INSERT OR REPLACE INTO {table} ({string.Join(",", columns)}) VALUES ({InList(0, columns.Length)})", values);
            }
        }
    }
}
