using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace BelriTia
{
    /// <summary>
    /// A settings file as one BinaryFormatter stream: values are written or read one after the
    /// other, in the same order both ways. The first exception sets m_error, after which every
    /// call does nothing.
    /// </summary>
    public class SerialCfg
    {
        public BinaryFormatter m_fmt = new BinaryFormatter();
        public bool m_error;

        FileStream m_stream;
        bool m_toFile;

        /// <summary>
        /// Opens fn for writing (toFile, the file is replaced) or for reading.
        /// </summary>
        public SerialCfg(string fn, bool toFile)
        {
            m_toFile = toFile;
            try
            {
                if (toFile)
                    m_stream = new FileStream(fn, FileMode.Create, FileAccess.Write);
                else
                    m_stream = new FileStream(fn, FileMode.Open, FileAccess.Read);
            }
            catch (Exception e)
            {
                SetError(e);
            }
        }

        /// <summary>
        /// Writes val, or reads it back, depending on the direction the file was opened in.
        /// </summary>
        public void Xfer<T>(ref T val)
        {
            if (m_toFile)
                XferTo<T>(val);
            else
                XferFrom<T>(ref val);
        }

        public void XferTo<T>(T val)
        {
            if (m_error)
                return;
            try
            {
                m_fmt.Serialize(m_stream, new Box<T>(val));
            }
            catch (Exception e)
            {
                SetError(e);
            }
        }

        public void XferFrom<T>(ref T val)
        {
            if (m_error)
                return;
            try
            {
                val = ((Box<T>)m_fmt.Deserialize(m_stream)).val;
            }
            catch (Exception e)
            {
                SetError(e);
            }
        }

        public void Close()
        {
            if (m_stream != null)
            {
                try
                {
                    m_stream.Close();
                }
                catch (Exception e)
                {
                    SetError(e);
                }
                m_stream = null;
            }
        }

        void SetError(Exception e)
        {
            m_error = true;
            Console.WriteLine("SerialCfg: " + e.Message);
        }

        /// <summary>
        /// Each value is written inside a holder, so that a null value round-trips and a value
        /// read back with another type than it was written with is an error.
        /// </summary>
        [Serializable]
        class Box<T>
        {
            public T val;

            public Box(T v)
            {
                val = v;
            }
        }
    }
}
