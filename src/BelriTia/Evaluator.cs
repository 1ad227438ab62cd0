/*
 * Writes one class in C# source text with a method for each item, compiles it in memory, and keeps
 * a single instance. Each evaluation looks the method up by name and invokes it, so the expression
 * runs again on every call.
 */
using System;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Text;
using Microsoft.CSharp;

namespace BelriTia
{
    /// <summary>
    /// Compiles a set of C# expressions at run time (CodeDom, one assembly for the whole set)
    /// and evaluates them by name. Each expression becomes a method returning its item's type.
    /// An expression that does not compile makes the constructor throw.
    /// </summary>
    public class Evaluator
    {
        /// <summary>
        /// The one generated instance that every evaluation calls into.
        /// </summary>
        object m_compiled;

        public Evaluator(params EvaluatorItem[] items)
        {
            StringBuilder code = new StringBuilder();
            code.Append("using System;\n");
            code.Append("namespace BelriTia.Generated\n{\n");
            code.Append("public class _Evaluator\n{\n");
            foreach (EvaluatorItem item in items)
            {
                // The item (typeof(int), "3*4", "A") becomes "public System.Int32 A() { return
                // (System.Int32)(3*4); }". Double braces are escapes for literal braces.
                code.AppendFormat("public {0} {1}()\n{{\nreturn ({0})({2});\n}}\n",
                    item.ReturnType.FullName, item.Name, item.Expression);
            }
            code.Append("}\n}\n");

            CompilerParameters cp = new CompilerParameters();
            // Only System.dll is referenced, so expressions can use only types from it and the
            // core library.
            cp.ReferencedAssemblies.Add("System.dll");
            cp.GenerateExecutable = false;
            cp.GenerateInMemory = true;

            CompilerResults cr;
            using (CSharpCodeProvider provider = new CSharpCodeProvider())
            {
                cr = provider.CompileAssemblyFromSource(cp, code.ToString());
            }

            if (cr.Errors.HasErrors)
            {
                StringBuilder err = new StringBuilder("Error evaluating expression: ");
                foreach (CompilerError ce in cr.Errors)
                {
                    // Warnings are skipped, and only errors go into the message.
                    if (!ce.IsWarning)
                        err.Append(ce.ErrorText + "; ");
                }
                throw new Exception(err.ToString());
            }

            // This name must match the namespace and class written above.
            m_compiled = cr.CompiledAssembly.CreateInstance("BelriTia.Generated._Evaluator");
        }

        object Evaluate(string name)
        {
            MethodInfo mi = m_compiled.GetType().GetMethod(name);
            if (mi == null)
                throw new ArgumentException("No expression named " + name);
            return mi.Invoke(m_compiled, null);
        }

        public int EvaluateInt(string name)
        {
            // Convert.ToInt32 rounds a fractional result to the nearest even value (2.5 gives 2)
            // and throws when the value is out of the int range.
            return Convert.ToInt32(Evaluate(name));
        }
    }
}
