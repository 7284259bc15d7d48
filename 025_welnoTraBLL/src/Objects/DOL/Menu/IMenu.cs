namespace welnoTra.BLL.Objects.DOL.Menu
{
    /// <summary>
    /// A menu tree (see Menu).
    /// </summary>
    public interface IMenu
    {
    }
}
