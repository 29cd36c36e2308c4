namespace Manager.Model.SqlTables
{
    /// <summary>
    /// Links a user to a driver of theirs.
    /// </summary>
    public class UserDriver
    {
        public int UserId { get; set; }

        public int DriverId { get; set; }
    }
}
