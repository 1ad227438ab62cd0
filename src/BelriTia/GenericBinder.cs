using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace BelriTia
{
    /// <summary>
    /// Binds the type names stored in a settings stream whatever assembly name and version they
    /// were saved with: a type is looked up in this program's assembly, then in mscorlib and the
    /// loaded System assemblies. Type arguments of generic types are bound the same way.
    /// </summary>
    public class GenericBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type t = Type.GetType(typeName, ResolveAssembly, ResolveType, false);
            if (t == null)
                throw new SerializationException("Can't find type " + typeName + " (saved from " + assemblyName + ")");
            return t;
        }

        /// <summary>
        /// An assembly named inside a generic type name: any version of a loaded assembly with that
        /// simple name, else this program's assembly (ResolveType searches the others too).
        /// </summary>
        static Assembly ResolveAssembly(AssemblyName name)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.GetName().Name == name.Name)
                    return a;
            }
            return typeof(GenericBinder).Assembly;
        }

        static Type ResolveType(Assembly assembly, string name, bool ignoreCase)
        {
            Type t;
            if (assembly != null)
            {
                t = assembly.GetType(name, false, ignoreCase);
                if (t != null)
                    return t;
            }

            t = typeof(GenericBinder).Assembly.GetType(name, false, ignoreCase);
            if (t != null)
                return t;

            t = typeof(object).Assembly.GetType(name, false, ignoreCase);
            if (t != null)
                return t;

            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                string an = a.GetName().Name;
                if (an == "System" || an.StartsWith("System."))
                {
                    t = a.GetType(name, false, ignoreCase);
                    if (t != null)
                        return t;
                }
            }
            return null;
        }
    }
}
