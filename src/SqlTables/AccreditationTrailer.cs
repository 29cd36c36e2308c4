/*
 * Mirrors the AccreditationTrailer table, and GetTrailer finds a row by Plate. In the tests, a
 * deleted trailer stays out of GetCheck.
 */
#region

using System;

#endregion

namespace Manager.Model.SqlTables
{
    /// <summary>
    /// A trailer put up for accreditation.
    /// </summary>
    public class AccreditationTrailer
    {
        public int Id { get; set; }

        public string Plate { get; set; }

        public bool Confirm { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsWait { get; set; }

        public DateTime CreateDate { get; set; }
    }
}
