namespace Manager.Model
{
    /// <summary>
    /// What AccSearch looks for: the exact text, among deleted or kept items.
    /// </summary>
    public class SearchConditions
    {
        public string Text { get; set; }

        public bool IsDeleted { get; set; }
    }
}
