/*
 * Event data for a logger state change. It holds the old and new state, the local time the args
 * were built, and a settable message that starts empty.
 */
using System;

namespace IxriRel
{
    public class LoggerStateChangedEventArgs : EventArgs
    {
        public LoggerState PreviousState { get; private set; }
        public LoggerState CurrentState { get; private set; }
        public DateTime Time { get; private set; }
        public string Message { get; set; }
        
        public LoggerStateChangedEventArgs(LoggerState oldState, LoggerState newState)
        {
            PreviousState = oldState;
            CurrentState = newState;
            Time = DateTime.Now;
            Message = string.Empty;
        }
    }
}
