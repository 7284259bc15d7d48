namespace B1CustomerPortal.content
{
    public partial class changePassWordRightContent
    {
        protected indexRightContent rightb1content;
    }
}
