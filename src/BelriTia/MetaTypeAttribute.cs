/*
 * Attribute for any target that holds one string, kept in public field metaType.
 */
using System;

namespace BelriTia
{
    [AttributeUsage(AttributeTargets.All)]
    public class MetaTypeAttribute : Attribute
    {
        public string metaType;

        public MetaTypeAttribute(string metaType)
        {
            this.metaType = metaType;
        }
    }
}
