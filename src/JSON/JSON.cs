/*
 * Enums for JSON value kinds and internal attribute kinds.
 */
using System;

namespace JSON
{
    public enum JSONValueType
    {
        String,
        Number,
        Object,
        Array,
        Boolean,

        Null
    };

    internal enum AttrEnum
    {
        None,
        /// <summary>
        /// Shares value 0 with None, so AttrItem is 1 and AttrArray is 2.
        /// </summary>
        AttrObject = 0,
        AttrItem,
        AttrArray
    };
}
