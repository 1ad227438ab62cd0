/*
 * Holds the inputs and outputs of a long-running task for progress reporting: a task label, an
 * abort flag, a timeout, a value range for percent complete, and status text and codes filled in
 * as it runs. Times are Environment.TickCount milliseconds, and the PROG_ constants name task
 * states for callers.
 */
using System;

namespace BelriTia
{
    public class ProgState
    {
        public const int PROG_STARTING = 0;
        public const int PROG_RUNNING = 1;
        public const int PROG_ABORTED = 2;
        public const int PROG_COMPLETED = 3;
        // Inputs
        public int task;
        public string taskString;
        public bool abort;
        public double timeout;
        public long startTime;
        public long stopTime;
        public int startVal;
        public int endVal;

        // Outputs
        public string statusString;
        public int statusCode; //  0 => OK
        public int result1;
        public int result2;

        public ProgState()
        {
            Init();
        }

        public void Init()
        {
            this.task = 0;
            this.taskString = null;
            this.abort = false;
            this.timeout = 0.0;
            this.startTime = 0L;
            this.stopTime = 0L;
            this.startVal = 0;
            this.endVal = 0;
            this.statusString = null;
            this.statusCode = 0; // 0 = OK
            this.result1 = 0;
            this.result2 = 0;
        }

        public void StartTime()
        {            
            this.startTime = Environment.TickCount;
            this.stopTime = 0;
        }

        public void StopTime()
        {
            this.stopTime = Environment.TickCount;
        }

        public double ElapsedTime()
        {
            // A nonzero stopTime freezes the elapsed value; until StopTime is called, it is
            // measured against the current tick count.
            if (this.stopTime != 0)
            {
                return this.stopTime - this.startTime;
            }
            else
            {
                return Environment.TickCount - this.startTime;
            }
        }

        public bool CheckTimeOut()
        {
            // timeout is compared in the same millisecond units as ElapsedTime.
            return (this.ElapsedTime() >= this.timeout);
        }

        public double PctComplete( int curVal)
        {
            // Example: startVal 0, endVal 200 and curVal 50 give 25; values past endVal are capped
            // at 100, but values below startVal are not raised.
            double pct = 100.0*(curVal - this.startVal)/(this.endVal - this.startVal);
            if (pct > 100.0)
            {
                pct = 100.0;
            }
            return pct;
        }


        public void UpdateStatus(int curVal)
        {

            // Formats the task string, a space, then the percentage rounded to a whole number,
            // giving "25% complete" after the task string for the example above.
            this.statusString = String.Format("{0} {1}% complete", this.taskString, PctComplete(curVal).ToString("F0"));
        }
    }
}
