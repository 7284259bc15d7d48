namespace welnoTra.BLL.Objects
{
    /// <summary>
    /// Settings base for configs that name no type of their own, such as the dashboard's.
    /// </summary>
    public class BaseConfig : BaseConfig<BaseConfig>
    {
    }
}
