/*
 * Reply status values: success, error, or not licensed.
 */
namespace B1WebClientAPI.DAL
{
    public enum B1Status
    {
        OK, ERROR, NOT_LICENSED
    }
}
