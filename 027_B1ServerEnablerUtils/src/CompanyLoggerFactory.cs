namespace B1ServerEnabler.Utils
{
    using log4net;

    /// <summary>
    /// Hands out one logger per company connection name, so the log configuration can send each
    /// company's workflow messages to its own appender.
    /// </summary>
    public static class CompanyLoggerFactory
    {
        public static ILog GetLogger(string companyName)
        {
            return LogManager.GetLogger(typeof(CompanyLoggerFactory).Assembly, companyName);
        }
    }
}
