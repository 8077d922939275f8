namespace LanviRo.Desktop.Classes
{
    /// <summary>
    /// Rules for the text the user types into the model's fields.
    /// </summary>
    public static class CommonModelFunctions
    {
        /// <summary>
        /// The characters that separate the addresses of a list of e-mail recipients.
        /// </summary>
        public static char[] GetEmailSeperators()
        {
            return new[] {',', ';'};
        }
    }
}
