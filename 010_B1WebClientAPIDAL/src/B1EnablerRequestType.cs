/*
 * Names the request kinds: query, object, schema, choices, UOW and code set.
 */
using System;

namespace B1WebClientAPI.DAL
{
    public enum B1EnablerRequestType
    {
        Query, Object, Schema, Choices, UOW, CodeSet
    }
}
