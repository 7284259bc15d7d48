namespace welnoTra.BLL.Objects.DOL.Menu
{
    /// <summary>
    /// A menu entry as the menu editor holds it. Parent and PreviousSibling are entry codes.
    /// </summary>
    public interface IMenuItem
    {
        string Code { get; set; }
        string Name { get; set; }
        string DisplayName { get; set; }
        string Type { get; set; }
        string LinkedEntry { get; set; }
        string Parent { get; set; }
        string PreviousSibling { get; set; }
        string CssClass { get; set; }
        bool Active { get; set; }
        string Icon { get; set; }
        string LinkedName { get; set; }
        string U_TEMPLATEPROPS { get; set; }
    }
}
