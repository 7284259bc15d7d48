namespace B1ServerEnabler.Config
{
    /// <summary>
    /// Where the enabler finds its files, and the path prefix of its requests (FeedBasePath).
    /// </summary>
    public class EnablerConfigFilePaths
    {
        public string FeedBasePath { get; set; }
        public string XsltBasePath { get; set; }
        public string TempFilesDir { get; set; }
        public string StaticXmlBasePath { get; set; }
        public string MapperFileLocation { get; set; }
        public string CodeSetBasePath { get; set; }
    }
}
