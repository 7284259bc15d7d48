namespace welnoTra.BLL.Objects
{

    /// <summary>
    /// Options for the JalteTo mode, toggled by BaseConfig.IsJalteTo.
    /// </summary>
    public class JalteToConfiguration
    {
        public bool ShowForeignName { get; set; }
        
        public JalteToConfiguration()
        {
            ShowForeignName = false;
        }
    }
}
