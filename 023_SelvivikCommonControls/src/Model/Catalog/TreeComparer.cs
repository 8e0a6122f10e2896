/*
 * Lets LINQ set operations and hash-based collections treat two tree view items as the same when
 * their Uid and header text match, even when they are different objects.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Selvivik.CommonControls.Helper;
using Telerik.Windows.Controls;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.Catalog
{
    public class TreeComparer : IEqualityComparer<RadTreeViewItem>
    {
        public int GetHashCode(RadTreeViewItem co)
        {
            // A null item hashes to 0.
            if (co == null)
            {
                return 0;
            }
            else 
            {
               // The hash uses the Uid, which Equals also compares, so equal items
               // always share a hash code.
               string compareStr = co.Uid;
               return compareStr == null ? 0 : compareStr.GetHashCode();
            }
        }

        public bool Equals(RadTreeViewItem x1, RadTreeViewItem x2)
        {
            // The same reference, including both being null, counts as equal.
            if (Object.ReferenceEquals(x1, x2))
            {
                return true;
            }
            if (Object.ReferenceEquals(x1, null) || Object.ReferenceEquals(x2, null))
            {
                return false;
            }
            // Headers are compared as text through ToString, not by reference.
            return x1.Uid == x2.Uid && x1.Header.ToString() == x2.Header.ToString();
        }
    }

}
