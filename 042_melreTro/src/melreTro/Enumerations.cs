/*
 * Declares an empty public class with only a parameterless constructor.
 */
#region using


#endregion

namespace melreTro
{
    public class Enumerations
    {

        public Enumerations() {}

    }
}
