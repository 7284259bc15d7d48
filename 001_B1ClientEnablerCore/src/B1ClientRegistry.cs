using B1ClientEnabler.Core.UOW;

namespace B1ClientEnabler.Core
{
    /// <summary>
    /// Holds the unit of work manager the controls and the data layer ask for their unit of work;
    /// the host application sets it at start-up (for example to a SessionUOWManager).
    /// </summary>
    public static class B1ClientRegistry
    {
        public static IUOWManager UOWManager { get; set; }
    }
}
