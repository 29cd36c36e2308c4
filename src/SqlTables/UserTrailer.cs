namespace Manager.Model.SqlTables
{
    /// <summary>
    /// Links a user to a trailer of theirs.
    /// </summary>
    public class UserTrailer
    {
        public int UserId { get; set; }

        public int TrailerId { get; set; }
    }
}
