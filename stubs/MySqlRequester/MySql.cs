// Replacement for the MySqlRequester library, which no registry serves: the members that
// Manager.Model.DataSource calls, handing the work on to MySqlConnector.
#region

using System;
using System.Collections.Generic;
using System.Linq;
using MySqlConnector;

#endregion

namespace MySqlRequester
{
    /// <summary>
    /// Reads and writes the rows of the table named as a class, one column a property. A bool is
    /// stored as the text 'true' or 'false'. Each call opens its own connection, so one instance
    /// can be used from several threads at once.
    /// </summary>
    public class MySql
    {
        private readonly string _connectionString;

        public MySql(string connectionString)
        {
            _connectionString = connectionString;
        }

        public SqlQuery OpenQuery(Type table)
        {
            return new SqlQuery(table);
        }

        public List<T> Select<T>() where T : new()
        {
            return Select<T>(OpenQuery(typeof(T)));
        }

        /// <summary>
        /// Columns without a property of the same name are skipped, and so are NULL values.
        /// </summary>
        public List<T> Select<T>(SqlQuery query) where T : new()
        {
            var result = new List<T>();
            using (var connection = Open())
            using (var reader = new MySqlCommand(query.Text("*"), connection).ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = new T();
                    for (var i = 0; i < reader.FieldCount; i++)
                    {
                        var property = typeof(T).GetProperty(reader.GetName(i));
                        if (property != null && !reader.IsDBNull(i))
                        {
                            var value = reader.GetValue(i);
                            property.SetValue(row, property.PropertyType == typeof(bool)
                                ? (object)"true".Equals(value)
                                : Convert.ChangeType(value, property.PropertyType));
                        }
                    }

                    result.Add(row);
                }
            }

            return result;
        }

        public int Count(SqlQuery query)
        {
            using (var connection = Open())
            {
                return Convert.ToInt32(new MySqlCommand(query.Text("COUNT(*)"), connection).ExecuteScalar());
            }
        }

        /// <summary>
        /// Writes every column but Id of the row whose Id is the object's Id. Properties that the
        /// table has no column for are not written.
        /// </summary>
        public void Update<T>(T row)
        {
            var table = typeof(T).Name;
            using (var connection = Open())
            {
                List<string> columns;
                using (var reader = new MySqlCommand($"SELECT * FROM `{table}` LIMIT 0", connection).ExecuteReader())
                {
                    columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();
                }

                var command = new MySqlCommand { Connection = connection };
                var properties = typeof(T).GetProperties().Where(x => columns.Contains(x.Name)).ToList();
                foreach (var property in properties)
                {
                    var value = property.GetValue(row);
                    command.Parameters.AddWithValue("@" + property.Name,
                        value is bool ? value.ToString().ToLower() : value);
                }

                var set = properties.Where(x => x.Name != "Id").Select(x => $"`{x.Name}` = @{x.Name}");
                command.CommandText = $"UPDATE `{table}` SET {string.Join(", ", set)} WHERE Id = @Id";
                command.ExecuteNonQuery();
            }
        }

        private MySqlConnection Open()
        {
            var connection = new MySqlConnection(_connectionString);
            connection.Open();
            return connection;
        }
    }
}
