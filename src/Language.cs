namespace PelroLia
{
    /// <summary>
    /// Language indexes kept in State.Lang, in the order of the options dialog's list.
    /// </summary>
    public static class Language
    {
        public const int Ru = 0;
        public const int En = 1;
    }
}
