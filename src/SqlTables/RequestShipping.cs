#region

using System;

#endregion

namespace Manager.Model.SqlTables
{
    /// <summary>
    /// A shipping request. Status 0 is new, 1 in work.
    /// </summary>
    public class RequestShipping
    {
        public int Id { get; set; }

        public int Status { get; set; }

        public DateTime DateCreate { get; set; }

        public int PlaceLoad { get; set; }

        public int PlaceUnload { get; set; }

        public int CultureId { get; set; }

        public int DispatcherId { get; set; }
    }
}
