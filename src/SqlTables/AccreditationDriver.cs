/*
 * Mirrors the AccreditationDriver table, one column per property, with each bool kept as the text
 * 'true' or 'false'. In the tests, a confirmed driver drops out of GetCheck.
 */
#region

using System;

#endregion

namespace Manager.Model.SqlTables
{
    /// <summary>
    /// A driver put up for accreditation.
    /// </summary>
    public class AccreditationDriver
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Surname { get; set; }

        public string MiddleName { get; set; }

        public string Phone1 { get; set; }

        public string Phone2 { get; set; }

        public bool Confirm { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsWait { get; set; }

        public DateTime CreateDate { get; set; }
    }
}
