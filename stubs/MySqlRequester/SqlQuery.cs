// Replacement for part of the MySqlRequester library, which no registry serves: the query that
// Manager.Model.DataSource fills with conditions.
#region

using System;
using System.Collections.Generic;

#endregion

namespace MySqlRequester
{
    /// <summary>
    /// The conditions of a query on one table. The Or conditions form one group in parentheses,
    /// and each And condition is joined to it with AND. A query with no condition takes every row.
    /// </summary>
    public class SqlQuery : IDisposable
    {
        private readonly Type _table;
        private readonly List<string> _or = new List<string>();
        private readonly List<string> _and = new List<string>();

        internal SqlQuery(Type table)
        {
            _table = table;
        }

        public void Or(string condition)
        {
            _or.Add(condition);
        }

        public void And(string condition)
        {
            _and.Add(condition);
        }

        /// <summary>
        /// The SELECT of the given columns from the table, with the conditions as written.
        /// </summary>
        internal string Text(string columns)
        {
            var conditions = new List<string>(_and);
            if (_or.Count > 0)
            {
                conditions.Insert(0, "(" + string.Join(" OR ", _or) + ")");
            }

            var where = conditions.Count == 0 ? "" : " WHERE " + string.Join(" AND ", conditions);
            return $"SELECT {columns} FROM `{_table.Name}`{where}";
        }

        /// <summary>
        /// Holds nothing to release: each call of MySql opens and closes its own connection.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
