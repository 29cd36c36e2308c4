#region

using System;

#endregion

namespace Manager.Model.SqlTables
{
    /// <summary>
    /// One day of a shipping request.
    /// </summary>
    public class RequestShippingDay
    {
        public int Id { get; set; }

        public int ShippingId { get; set; }

        public DateTime Date { get; set; }
    }
}
