namespace B1WebClientAPI.DOL
{
    /// <summary>
    /// The names callers use; UriPathBuilder.AppendFolder sends each as the lower-case token the
    /// enabler compares (Create and FullRecord as "insert", Retrieve as "edit").
    /// </summary>
    public enum B1ObjectActionType
    {
        Display,
        Edit,
        Insert,
        Update,
        Preview,
        Create,
        Retrieve,
        FullRecord
    }

    public enum BatchActionMethod
    {
        Insert,
        Update,
        Delete
    }
}
