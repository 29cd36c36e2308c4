namespace Manager.Model.SqlTables
{
    /// <summary>
    /// A grain culture.
    /// </summary>
    public class Cultures
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
