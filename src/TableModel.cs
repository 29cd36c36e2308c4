namespace Manager.Model
{
    /// <summary>
    /// One row of a list: the texts of its columns, the id of the item it shows and whether that
    /// item waits.
    /// </summary>
    public class TableModel
    {
        public string Column1 { get; set; }

        public string Column2 { get; set; }

        public string Column3 { get; set; }

        public string Column4 { get; set; }

        public int Index { get; set; }

        public bool IsWait { get; set; }
    }
}
