namespace Manager.Model.SqlTables
{
    /// <summary>
    /// A place where grain is loaded or unloaded.
    /// </summary>
    public class Places
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
