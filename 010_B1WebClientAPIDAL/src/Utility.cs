/*
 * Copies B1 and UDT column values from one object to another through reflection.
 */
using System.Reflection;
using B1WebClientAPI.DOL;
using B1ServerEnabler.Utils.DTO;
using System.Data;
using B1WebClientAPI.DOL.Reflection;

namespace B1WebClientAPI.DAL
{
    class Utility
    {
        internal static void Copy<T>(T source, T target)
        {
            foreach (var targetProperty in target.GetType().GetProperties())
            {
                if (targetProperty.IsWriteableB1ObjectColumn() ||
                    targetProperty.IsWriteableUdtObjectColumn())
                {
                    // Only properties that are readable, writable and marked as writeable columns
                    // are copied. Values are assigned directly, so reference-typed values end up
                    // shared by both objects.
                    if (targetProperty.CanWrite && targetProperty.CanRead)
                    {
                        object value = targetProperty.GetValue(source, null);
                        targetProperty.SetValue(target, value, null);
                    }
                }
            }
        }
    }
}
