/*
 * Declares a generic interface with a presence test for values and a method that may update an
 * accumulator through ref and reports the outcome as a bool.
 */
using System.Drawing.Drawing2D;
using System.Linq.Expressions;
using System.Windows.Forms;
using DravoRa;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Runtime.Serialization.Formatters.Binary;
using BelriTia;
using System.ServiceProcess;

namespace MiscUtil
{
    interface INullOp<T>
    {
        bool HasValue(T value);
        bool AddIfNotNull (ref T accumulator, T value);
    }
}
