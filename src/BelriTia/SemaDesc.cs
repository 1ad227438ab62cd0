/*
 * Declares a struct that bundles an open FileStream, its file name and an integer id, tagged
 * through attributes as a semaphore for controlling concurrent access to a file.
 */
using System.IO;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.XPath;
using System.Security.Permissions;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Web;
using MiscUtil;
using System.ServiceProcess;

namespace BelriTia
{
    [MetaType("Semaphore")]
    [TSComment("Data for controling concurrent access to a file")]
    public struct SemaDesc
    {
        [TSComment("Opened file stream (private)")]
        public FileStream fs;
        [TSComment("File name (private)")]
        public string fn;
        [TSComment("Unique id for a given file")]
        public int id;
    };
}
