#region

using System.Collections.Generic;

#endregion

namespace Manager.Model.SqlTables
{
    /// <summary>
    /// A user of a client company.
    /// </summary>
    public class User
    {
        public int Id { get; set; }

        public int CompanyId { get; set; }

        public string FullName { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// No column: the driver, truck or trailer ids that DataSource found linked to this user.
        /// </summary>
        public List<int> Binding { get; set; }
    }
}
