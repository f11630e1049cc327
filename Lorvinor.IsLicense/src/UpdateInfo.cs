namespace Lorvinor.IsLicense
{
    /// <summary>
    /// What the licence server says of the latest version, with its notes per language.
    /// </summary>
    public class UpdateInfo
    {
        public string Response { get; set; }
        public string DownloadUrl { get; set; }
        public string CurrentVersion { get; set; }
        public bool NewVersionFound { get; set; }
        public string DeNotes { get; set; }
        public string EnNotes { get; set; }
        public string ZhNotes { get; set; }
    }
}
