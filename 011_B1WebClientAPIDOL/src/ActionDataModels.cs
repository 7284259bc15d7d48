namespace B1WebClientAPI.DOL
{
    /// <summary>
    /// Lower-case member names; renaming them changes their ToString and Enum.Parse text.
    /// </summary>
    public enum B1ObjectActionType
    {
        display,
        edit,
        insert,
        update,
        preview
    }

    public enum BatchActionMethod
    {
        Insert,
        Update,
        Delete
    }
}
