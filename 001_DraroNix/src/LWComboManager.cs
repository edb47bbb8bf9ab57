/*
 * Tracks progress through an ordered list of string entries: AddComboEntry builds the sequence,
 * and each AdvanceCombo call compares one input against the entry at the current index. A match
 * moves the index on and a mismatch marks the combo BROKEN without moving it. Matching the last
 * entry marks it COMPLETE and resets the index to INVALID_DATA, so later calls return COMPLETE
 * unchanged until another entry is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraroNix
{
    /// <summary>
    /// The LWComboManager class is designed to handle a quantity of combo entries, and monitor if a certain amount of
    /// entries have been reached at the index - which would consider the combo complete. Used by enemy patterns. 
    /// </summary>
    public class LWComboManager
    {
        private List<string> m_astrComboEntries;
        private int m_intCurrentComboEntry;
        private LWDefs.COMBO_STATUS m_comboStatus;

        public int CurrentComboEntryIndex
        {
            get
            {
                return m_intCurrentComboEntry;
            }
        }

        public LWDefs.COMBO_STATUS ComboStatus
        {
            get
            {
                return m_comboStatus;
            }
            set
            {
                m_comboStatus = value;
            }
        }

        public LWComboManager()
        {
            m_astrComboEntries = new List<string>();
            // While the index is INVALID_DATA, AdvanceCombo returns the status without comparing
            // anything.
            m_intCurrentComboEntry = LWDefs.INVALID_DATA;
            m_comboStatus = LWDefs.COMBO_STATUS.INVALID;
        }

        public void AddComboEntry(string strEntryIn)
        {
            m_astrComboEntries.Add(strEntryIn);
            // Only the first entry, or the first one added after a completion, restarts the combo
            // at index 0 as INCOMPLETE; later additions just lengthen it.
            if (m_intCurrentComboEntry == LWDefs.INVALID_DATA)
            {
                m_intCurrentComboEntry = 0;
                m_comboStatus = LWDefs.COMBO_STATUS.INCOMPLETE;
            }
        }

        public int GetNumComboEntries() { return m_astrComboEntries.Count(); }
        public string GetComboEntryAtIndex(int intIndexIn)
        {
            // An index at or past the end gives an empty string instead of throwing.
            if (intIndexIn >= m_astrComboEntries.Count())
            {
                return "";
            }
            return m_astrComboEntries[intIndexIn];
        }

        public LWDefs.COMBO_STATUS AdvanceCombo(string strComboEntryIn)
        {
            if (m_intCurrentComboEntry == LWDefs.INVALID_DATA)
            {
                return m_comboStatus;
            }

            // A mismatch leaves the index where it was, so the next call retries the same entry
            // and can set the status back to INCOMPLETE.
            if (strComboEntryIn != m_astrComboEntries[m_intCurrentComboEntry])
            {
                m_comboStatus = LWDefs.COMBO_STATUS.BROKEN;
            }
            else
            {
                m_intCurrentComboEntry++;
                // Example with entries A and B: matching A moves the index to 1, below the count
                // of 2, so INCOMPLETE; matching B moves it to 2, equal to the count, so COMPLETE.
                if (m_intCurrentComboEntry < m_astrComboEntries.Count())
                {
                    m_comboStatus = LWDefs.COMBO_STATUS.INCOMPLETE;
                }
                else
                {
                    m_comboStatus = LWDefs.COMBO_STATUS.COMPLETE;
                    m_intCurrentComboEntry = LWDefs.INVALID_DATA;
                }
            }

            return m_comboStatus;
        }

    }
}
