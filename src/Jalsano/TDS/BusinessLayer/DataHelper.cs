/*
 * Wraps SQLite access behind the connection string named TDS. Open resolves the database file and,
 * when the file is missing, creates it from the schema.sql that sits beside it. Command binds
 * positional @p0, @p1, ... values and converts dates, bools and enums to the forms the tables
 * store. Execute, Scalar and Query each come in two forms. One takes an open connection, so
 * callers can share it and a transaction. The other opens and disposes its own connection for each
 * call. Query copies the reader's rows into a DataTable whose column types come from the values
 * read.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using Mono.Data.Sqlite;

namespace Jalsano.TDS.BusinessLayer
{
    /// <summary>
    /// The SQLite database of the application. The database file is made from
    /// App_Data/schema.sql the first time it is opened. Values are passed as @p0, @p1, ...
    /// </summary>
    public static class DataHelper
    {
        /// <summary>
        /// Serialises the existence check, the open and the schema creation, so two first requests
        /// cannot both see the file missing and both run schema.sql.
        /// </summary>
        private static readonly object _createLock = new object();

        /// <summary>
        /// Expands |DataDirectory| in the configured data source to the application's App_Data
        /// folder plus a separator, e.g. |DataDirectory|x.db becomes &lt;app
        /// root&gt;/App_Data/x.db.
        /// </summary>
        public static string DatabaseFile
        {
            get
            {
                string source = new SqliteConnectionStringBuilder(ConfigurationManager.ConnectionStrings["TDS"].ConnectionString).DataSource;
                return source.Replace("|DataDirectory|", Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data") + Path.DirectorySeparatorChar);
            }
        }

        public static SqliteConnection Open()
        {
            string file = DatabaseFile;
            lock (_createLock)
            {
                // Taken before connection.Open, so the flag reflects whether the file existed
                // before this call touched it.
                bool isNew = !File.Exists(file);
                // Only the resolved file path is carried over; other settings in the configured
                // connection string are not used here.
                SqliteConnection connection = new SqliteConnection("Data Source=" + file + ";Version=3;");
                connection.Open();
                if (isNew)
                {
                    // schema.sql is read from the database file's own folder and run as a single
                    // non-query command while the lock is still held.
                    Execute(connection, File.ReadAllText(Path.Combine(Path.GetDirectoryName(file), "schema.sql")));
                }
                return connection;
            }
        }

        public static SqliteCommand Command(SqliteConnection connection, string sql, params object[] args)
        {
            SqliteCommand command = new SqliteCommand(sql, connection);
            for (int i = 0; i < args.Length; i++)
            {
                object value = args[i];
                if (value is DateTime)
                {
                    value = ToText((DateTime)value);
                }
                else if (value is bool)
                {
                    value = (bool)value ? 1 : 0;
                }
                else if (value is Enum)
                {
                    value = Convert.ToInt32(value);
                }
                command.Parameters.AddWithValue("@p" + i, value ?? DBNull.Value);
            }
            return command;
        }

        public static int Execute(SqliteConnection connection, string sql, params object[] args)
        {
            using (SqliteCommand command = Command(connection, sql, args))
            {
                return command.ExecuteNonQuery();
            }
        }

        public static object Scalar(SqliteConnection connection, string sql, params object[] args)
        {
            using (SqliteCommand command = Command(connection, sql, args))
            {
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Reads every row before building the table, because each column's type is decided from
        /// the values actually returned.
        /// </summary>
        public static DataTable Query(SqliteConnection connection, string sql, params object[] args)
        {
            using (SqliteCommand command = Command(connection, sql, args))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                List<object[]> rows = new List<object[]>();
                while (reader.Read())
                {
                    object[] values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    rows.Add(values);
                }
                // A column takes the type its values share, so that bound controls show it.
                DataTable table = new DataTable();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    // Only non-null values count. A column whose values share one type gets that
                    // type. A column that is all DBNull, or an empty result, gives zero types, and
                    // mixed types also fall back to object.
                    List<Type> types = rows.Where(row => row[i] != DBNull.Value).Select(row => row[i].GetType()).Distinct().ToList();
                    table.Columns.Add(reader.GetName(i), types.Count == 1 ? types[0] : typeof(object));
                }
                foreach (object[] row in rows)
                {
                    table.Rows.Add(row);
                }
                return table;
            }
        }

        /// <summary>
        /// These overloads open a fresh connection for each call, so two calls never share a
        /// transaction.
        /// </summary>
        public static int Execute(string sql, params object[] args)
        {
            using (SqliteConnection connection = Open())
            {
                return Execute(connection, sql, args);
            }
        }

        public static object Scalar(string sql, params object[] args)
        {
            using (SqliteConnection connection = Open())
            {
                return Scalar(connection, sql, args);
            }
        }

        public static DataTable Query(string sql, params object[] args)
        {
            using (SqliteConnection connection = Open())
            {
                return Query(connection, sql, args);
            }
        }

        /// <summary>
        /// Dates are kept as yyyy-MM-dd text, so that they compare in order.
        /// </summary>
        private static string ToText(DateTime date)
        {
            // For example, 5 March 2024 becomes "2024-03-05", the same text that DeductionFacade's
            // filters compare against "1900-01-01".
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reverses ToText. Only exact yyyy-MM-dd text parses. DBNull (which converts to ""), null
        /// or any other format gives Common.DefaultDate, 1 January 1900.
        /// </summary>
        public static DateTime ToDate(object value)
        {
            DateTime date;
            return DateTime.TryParseExact(Convert.ToString(value), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : Jalsano.Framework.Common.DefaultDate;
        }
    }
}

namespace Jalsano.TDS.BusinessLayer.Construction
{
}

namespace Jalsano.TDS.BusinessLayer.Service
{
}

namespace Jalsano.TDS.ServiceLayer
{
}

namespace Jalsano.TDS.Facade
{
}

namespace Jalsano.TDS.Errors
{
}
