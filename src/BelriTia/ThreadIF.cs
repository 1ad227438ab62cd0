using System;
using System.Threading;

namespace BelriTia
{
    /// <summary>
    /// Runs one function on a background thread and keeps its return value.
    /// </summary>
    public class ThreadIF
    {
        public delegate int ThreadFunc(object arg, ref object result);

        /// <summary>
        /// The function's return value, valid once Wait returns true (-1 if it threw).
        /// </summary>
        public int m_threadResult;

        Thread m_thread;

        public int AsyncRunFunc(ThreadFunc func, string name, object arg)
        {
            m_thread = new Thread(() =>
            {
                object result = null;
                try
                {
                    m_threadResult = func(arg, ref result);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                    m_threadResult = -1;
                }
            });
            m_thread.Name = name;
            m_thread.IsBackground = true;
            m_thread.Start();
            return 0;
        }

        /// <summary>
        /// Waits up to ms milliseconds for the function to finish; true when it has (or none was
        /// started).
        /// </summary>
        public bool Wait(int ms)
        {
            if (m_thread == null)
                return true;
            return m_thread.Join(ms);
        }
    }
}
