/*
 * A plain record of an id, text fields, a child flag and a BIModelType, using auto-properties with
 * no change notification.
 */
using System;

namespace Selvivik.Entities
{
    public class BILookup
    {
        public int Id { get; set; }
        public string Signature { get; set; }
        public string Type { get; set; }
        public string Image { get; set; }
        public bool HasChild { get; set; }
        public BIModelType ModelType { get;set; }
    }
}
