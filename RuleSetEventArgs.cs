/*
 * Carries a progress percentage together with the phase it belongs to, as event data. The
 * constructor files the percentage under one of three counters chosen by the phase, and the other
 * two stay zero.
 */
using System;

namespace D2_Conversion
{
    #region Enum

    /// <summary>
    /// state specifies if the software is currently doing schemacheck, conversion, loading or is free
    /// </summary>
    public enum state
    {
        check,
        conversion,
        load,
        notSet
    };
    #endregion

    public class RuleSetEventArgs : EventArgs
    {
        state currState;
        int m_perCheck = 0;
        int m_perConv = 0;
        int m_perLoad = 0;
        public RuleSetEventArgs(int percent, state flag)
        {
            currState = flag;
            // Any flag other than check or load, notSet included, is stored as the conversion
            // percentage, so (40, notSet) gives PercentConv 40.
            if (flag == state.check)
                m_perCheck = percent;
            else if (flag == state.load)
                m_perLoad = percent;
            else
                m_perConv = percent;
        }
        public int PercentCheck { get { return m_perCheck; } } 
        public int PercentConv { get { return m_perConv; } }
        public int PercentLoad { get { return m_perLoad; } }
        public state CurrState { get { return currState; } }
    } // end RuleSetEventArgs
}
