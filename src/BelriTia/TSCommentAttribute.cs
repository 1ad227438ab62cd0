/*
 * An attribute that carries one free-text comment string and can be placed on any kind of program
 * element.
 */
using System;

namespace BelriTia
{
    [AttributeUsage(AttributeTargets.All)]
    public class TSCommentAttribute : Attribute
    {
        public string comment;

        public TSCommentAttribute(string comment)
        {
            this.comment = comment;
        }
    }
}
