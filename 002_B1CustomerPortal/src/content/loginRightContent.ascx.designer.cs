namespace B1CustomerPortal.content
{
    public partial class loginRightContent
    {
        protected indexRightContent rightb1content;
    }
}
