namespace Manager.Model.SqlTables
{
    /// <summary>
    /// Links a user to a truck of theirs.
    /// </summary>
    public class UserTruck
    {
        public int UserId { get; set; }

        public int TruckId { get; set; }
    }
}
