using System;

namespace BelriTia
{
    /// <summary>
    /// One C# expression for Evaluator: its result type, its text and the name it is read back by.
    /// </summary>
    public class EvaluatorItem
    {
        public Type ReturnType;
        public string Expression;
        public string Name;

        public EvaluatorItem(Type returnType, string expression, string name)
        {
            ReturnType = returnType;
            Expression = expression;
            Name = name;
        }
    }
}
