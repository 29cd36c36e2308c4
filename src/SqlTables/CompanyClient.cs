namespace Manager.Model.SqlTables
{
    /// <summary>
    /// A client company.
    /// </summary>
    public class CompanyClient
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
