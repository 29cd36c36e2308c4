/*
 * Mirrors the AccreditationTruck table, and GetTruck finds a row by Plate. In the tests, a truck
 * with IsWait set stays out of GetCheck.
 */
#region

using System;

#endregion

namespace Manager.Model.SqlTables
{
    /// <summary>
    /// A truck put up for accreditation.
    /// </summary>
    public class AccreditationTruck
    {
        public int Id { get; set; }

        public string Plate { get; set; }

        public string Brand { get; set; }

        public bool Confirm { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsWait { get; set; }

        public DateTime CreateDate { get; set; }
    }
}
