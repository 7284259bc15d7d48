namespace Portals.Shared.Models
{
    /// <summary>
    /// One entry of a choice list: the code posted back and the name shown.
    /// </summary>
    public class Choice
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
