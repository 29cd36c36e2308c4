namespace Manager.Model
{
    public static class StatusExtensions
    {
        /// <summary>
        /// The text of a request status: 0 is a new request, 1 a request in work. Any other value
        /// gives its number.
        /// </summary>
        public static string ToStringStatus(this int status)
        {
            switch (status)
            {
                case 0:
                    return "Новая";
                case 1:
                    return "В работе";
                default:
                    return status.ToString();
            }
        }
    }
}
