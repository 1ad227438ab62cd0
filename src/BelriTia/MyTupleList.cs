/*
 * Holds pairs in insertion order, each one added as a new MyTuple.
 */
using System.Collections.Generic;

namespace BelriTia
{
    /// <summary>
    /// A list of pairs.
    /// </summary>
    public class MyTupleList<A, B>
    {
        /// <summary>
        /// This list is public, so callers may read or change its entries directly, and Count
        /// follows those changes.
        /// </summary>
        public List<MyTuple<A, B>> m_list = new List<MyTuple<A, B>>();

        public void Add(A a, B b)
        {
            m_list.Add(new MyTuple<A, B>(a, b));
        }

        public int Count
        {
            get { return m_list.Count; }
        }
    }
}
