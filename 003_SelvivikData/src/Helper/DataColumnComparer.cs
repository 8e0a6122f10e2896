/*
 * Treats two DataColumns as equal when their captions match, hashing the caption so hashed
 * collections agree with that rule.
 */
using System.Collections.Generic;
using System.Data;

namespace Selvivik.Data.Helper
{
    public class DataColumnComparer : IEqualityComparer<DataColumn>
    {
        public bool Equals(DataColumn x, DataColumn y)
        {
            return x.Caption == y.Caption;
        }


        public int GetHashCode(DataColumn obj)
        {
            return obj.Caption.GetHashCode();
        }
    }
}
