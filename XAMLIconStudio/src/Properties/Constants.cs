namespace XAMLIconStudio.Properties
{
    /// <summary>
    /// The keys of the icon store: the AES key (32 ASCII characters) and IV (16), and the password
    /// of the extension archive.
    /// </summary>
    internal static class Constants
    {
        public const string SaltKey = "Xis7Qv2Lm9Tc4Rw8Hn3Jd6Pb1Fk5Zy0G";
        public const string GlobalIV = "q4Tn8Wc2Yh6Mv0Rb";
        public const string PreShared = "Ext-Icons-Archive-7H3K";
    }
}
