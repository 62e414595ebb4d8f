namespace tsActivationDataObjects
{
    /// <summary>
    /// One application of the activation file. The strings start empty, so an element the file
    /// leaves out reads as "".
    /// </summary>
    public class AccountingApp
    {
        public string FullAppName = string.Empty;
        public string ScreenName = string.Empty;
        public string ActivationCode = string.Empty;
        public string NumUses = string.Empty;
        public string OverrideNumUses = string.Empty;
        public int PreActivated;
    }
}
