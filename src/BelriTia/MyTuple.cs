namespace BelriTia
{
    /// <summary>
    /// A pair with settable members, as kept in MyTupleList.
    /// </summary>
    public class MyTuple<A, B>
    {
        public A arg1;
        public B arg2;

        public MyTuple(A a, B b)
        {
            arg1 = a;
            arg2 = b;
        }
    }

    /// <summary>
    /// Four values with settable members (a class, so an element of a list can be changed in
    /// place: list[i].arg4++).
    /// </summary>
    public class MyTuple<A, B, C, D>
    {
        public A arg1;
        public B arg2;
        public C arg3;
        public D arg4;

        public MyTuple(A a, B b, C c, D d)
        {
            arg1 = a;
            arg2 = b;
            arg3 = c;
            arg4 = d;
        }
    }
}
