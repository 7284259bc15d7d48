namespace B1ServerEnabler.Objects
{
    using System;

    /// <summary>
    /// One line (file) of a B1 attachment entry (ATC1), or a file the enabler hands out (with its
    /// full path, size and times).
    /// </summary>
    public class Attachment
    {
        public int AbsEntry { get; set; }
        public int Line { get; set; }
        public string SourcePath { get; set; }
        public string TargetPath { get; set; }
        public string FileName { get; set; }
        public string FileExtension { get; set; }
        public DateTime Date { get; set; }
        public int UserID { get; set; }
        public string UserName { get; set; }
        public bool Copied { get; set; }
        public bool Override { get; set; }
        public string FullFilePath { get; set; }
        public long FileSize { get; set; }
        public DateTime FileCreatedOn { get; set; }
        public DateTime FileModifiedOn { get; set; }
    }
}
