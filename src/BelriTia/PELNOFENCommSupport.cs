/*
 * Tracks which device IDs this application holds, each guarded by a file semaphore from the
 * inherited FileSemas base, and shares one PELNOFENComm for board access. The list starts as just
 * 0, meaning offline, and its first entry is read as the serial number. AcquireCurDevList swaps in
 * a new set of IDs only if every one can be held, and ReleaseCurDevList falls back to the offline
 * state.
 */
using System;
using System.Collections.Generic;
using CyUSB;

namespace BelriTia
{
    public class PELNOFENCommSupport : FileSemas
    {
        public PELNOFENComm m_comm = new PELNOFENComm();
        List<int> m_curDevList = new List<int>();

        public PELNOFENCommSupport()
        {
            m_fnBase = G.APP_SEMA_BASE;
            m_curDevList.Add( 0);  // Start with Offline.
        }

        public bool IsOffline()
        {
            return GetSerNum() == 0;
        }

        public int GetSerNum()
        {
            return GetCurDevList()[0];
        }
        public float GetFwVersion()
        {
            float ver = 0;
            // Only a nonzero serial triggers an FPGA read, under a lock on m_comm; offline returns
            // 0, and a failed read leaves 0.
            if (GetSerNum() > 0)
            {
                lock( m_comm)
                {
                    m_comm.GetFPGAVersion(0, ref ver);
                }
            }
            return ver;
        }

        public int GetFirstDev()
        {
            if (m_curDevList.Count == 0)
            {
                return 0;
            }
            return m_curDevList[0];
        }

        /// <summary>
        /// Returns a copy, so callers can iterate or change it without affecting the held list.
        /// </summary>
        public List<int> GetCurDevList()
        {
            List<int> ret = new List<int>();
            foreach (int inx in m_curDevList)
            {
                ret.Add(inx);
            }
            return ret;
        }

        public void ReleaseCurDevList(int [] keepIDs)
        {
            foreach (int id in m_curDevList)
            {
                // IDs listed in keepIDs keep their semaphores; the rest are released before the
                // list resets to just 0.
                if (!Array.Exists<int>(keepIDs, delegate(int v) { return v == id; }))
                {
                    ReleaseSema(id);                
                }
            }
            m_curDevList.Clear();
            m_curDevList.Add(0); // Offline appears by default
        }

        // @return true if all requested IDs are held
        public bool AcquireCurDevList(params int[] devIDs)
        {
            List<int> newIDs = new List<int>();

            newIDs.Clear();
            foreach (int id in devIDs)
            {
                // IDs already held are skipped and not counted as new, so a failure releases only
                // the semaphores taken in this call and leaves the current list as it was.
                if (HaveSema(id))
                {
                    continue;
                }
                if (AcquireSema(id))
                {
                    newIDs.Add(id);
                }
                else
                { 
                    // Could not get an ID -- release any acquired...
                    foreach (int rid in newIDs)
                    {
                        ReleaseSema(rid);
                    }
                    return false;
                }
            }
            // We got them all -- release the old ones...
            ReleaseCurDevList( devIDs);

            // Set the new list...
            m_curDevList.Clear();
            // Old IDs not in devIDs were released above; the new list holds devIDs in the given
            // order, so devIDs[0] becomes the serial number.
            foreach (int id in devIDs)
            {
                m_curDevList.Add(id);
            }
            return true;
        }
    }
}
