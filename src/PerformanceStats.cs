/*
 * Collects per-target results of an eye-tracking assessment for three assessment types. Each type
 * has one StatData slot, chosen by casting PerformanceDisplay.AssessType to int. Callers reset a
 * slot, call SetTotal to size its arrays, then record slow reactions, overshoots, undershoots,
 * pre-empts, speeds and accuracy by target index. They can then read back counts, the raw arrays
 * and a score. Target 0 is a dummy: every setter that takes a target ignores it, and the score
 * skips it.
 */
using UnityEngine;

public class PerformanceStats : MonoBehaviour 
{
    /// <summary>
    /// Counts and per-target arrays for one assessment type; the arrays are indexed by target
    /// number, so index 0 is the dummy slot.
    /// </summary>
    private struct StatData
    {
        public int m_numSlowReactions;
        public int m_numOverShoots;
        public int m_numUnderShoots;
        public int m_numPreEmpts;
        public int m_overallTotal;
        public float[] m_reactionSpeed;
        public float[] m_accuracy;
        public bool[] m_premptTargets;
        public bool[] m_overshootTargets;
        public bool[] m_undershootTargets;
        public bool[] m_slowReactionsTargets;
    }

    /// <summary>
    /// StatData is a struct, so every update goes through m_statData[i].field, which changes the
    /// array element in place; copying an element into a local would change only the copy.
    /// </summary>
    private StatData[] m_statData = new StatData[3];

	/// <summary>
	/// Zeroes the counts and drops the arrays. SetTotal must run again before any setter, because
	/// the setters index the arrays without a null check.
	/// </summary>
	public void Reset(PerformanceDisplay.AssessType assessType )
    {
        m_statData[(int)assessType].m_numSlowReactions = 0;
        m_statData[(int)assessType].m_numOverShoots = 0;
        m_statData[(int)assessType].m_numUnderShoots = 0;
        m_statData[(int)assessType].m_numPreEmpts = 0;
        m_statData[(int)assessType].m_overallTotal = 0;
        m_statData[(int)assessType].m_reactionSpeed = null;
        m_statData[(int)assessType].m_accuracy = null;
        m_statData[(int)assessType].m_premptTargets = null;
        m_statData[(int)assessType].m_overshootTargets = null;
        m_statData[(int)assessType].m_undershootTargets = null;
        m_statData[(int)assessType].m_slowReactionsTargets = null;
    }

    public void SetSlowReaction(int target, PerformanceDisplay.AssessType assessType, bool value)
    {
        // Ignore the dummy target
        if ( target != 0 )
        {
            if (value == true)
            {
                m_statData[(int)assessType].m_numSlowReactions++;
                // The count is capped at overallTotal - 1, the number of real targets. With a
                // total of 11, an eleventh true call leaves it at 10. A false call decrements it,
                // with a floor of 0, so it can undo an earlier flag.
                if(m_statData[(int)assessType].m_numSlowReactions > m_statData[(int)assessType].m_overallTotal - 1)
                {
                    m_statData[(int)assessType].m_numSlowReactions = m_statData[(int)assessType].m_overallTotal - 1;
                }
            }
            else
            {
                m_statData[(int)assessType].m_numSlowReactions--;
                if (m_statData[(int)assessType].m_numSlowReactions < 0)
                {
                    m_statData[(int)assessType].m_numSlowReactions = 0;
                }
            }
            // The flag keeps the latest value for this target, while the count moves on every
            // call, so two true calls for one target count twice, up to the cap.
            m_statData[(int)assessType].m_slowReactionsTargets[target] = value;
        }
    }

    public void SetReactionSpeed(int target, float speed, PerformanceDisplay.AssessType assessType)
    {
        // Ignore the dummy target
        if (target != 0)
        {
            m_statData[(int)assessType].m_reactionSpeed[target] = speed;
        }
    }

    public void SetOverShoot(int target, float percentage, PerformanceDisplay.AssessType assessType)
    {
        if (target != 0)
        {
            // Counted on every call without a cap, then the flag is set and the accuracy stored
            // through SetAccuracy.
            m_statData[(int)assessType].m_numOverShoots++;
            m_statData[(int)assessType].m_overshootTargets[target] = true;
            SetAccuracy(target, percentage, assessType);
        }
    }

    public void SetUnderShoot(int target, float percentage, PerformanceDisplay.AssessType assessType)
    {
        if (target != 0)
        {
            m_statData[(int)assessType].m_numUnderShoots++;
            m_statData[(int)assessType].m_undershootTargets[target] = true;
            SetAccuracy(target, percentage, assessType);
        }
    }

    public void SetAccuracy(int target, float percentage, PerformanceDisplay.AssessType assessType)
    {
        if(target != 0)
        {
            m_statData[(int)assessType].m_accuracy[target] = percentage;
        }
    }

    public void SetPreEmpt(int target, PerformanceDisplay.AssessType assessType)
    {
        if (target != 0)
        {
            m_statData[(int)assessType].m_numPreEmpts++;
            m_statData[(int)assessType].m_premptTargets[target] = true;
        }
    }

    /// <summary>
    /// Each array is reallocated only when it is missing or shorter than total. A longer array left
    /// by an earlier SetTotal is kept along with its old values, and a growing array is replaced,
    /// not copied. total includes the dummy target, so the arrays cover indices 0 to total-1.
    /// </summary>
    public void SetTotal( int total, PerformanceDisplay.AssessType assessType )
    {
        m_statData[(int)assessType].m_overallTotal = total;
        if (m_statData[(int)assessType].m_reactionSpeed == null || m_statData[(int)assessType].m_reactionSpeed.Length < total )
        {
            m_statData[(int)assessType].m_reactionSpeed = new float[total];
        }
        if (m_statData[(int)assessType].m_accuracy == null || m_statData[(int)assessType].m_accuracy.Length < total )
        {
            m_statData[(int)assessType].m_accuracy = new float[total];
        }
        if (m_statData[(int)assessType].m_premptTargets == null || m_statData[(int)assessType].m_premptTargets.Length < total)
        {
            m_statData[(int)assessType].m_premptTargets = new bool[total];
        }
        if (m_statData[(int)assessType].m_overshootTargets == null || m_statData[(int)assessType].m_overshootTargets.Length < total)
        {
            m_statData[(int)assessType].m_overshootTargets = new bool[total];
        }
        if (m_statData[(int)assessType].m_undershootTargets == null || m_statData[(int)assessType].m_undershootTargets.Length < total)
        {
            m_statData[(int)assessType].m_undershootTargets = new bool[total];
        }
        if (m_statData[(int)assessType].m_slowReactionsTargets == null || m_statData[(int)assessType].m_slowReactionsTargets.Length < total)
        {
            m_statData[(int)assessType].m_slowReactionsTargets = new bool[total];
        }
    }

    public int GetNumSlowReactions(PerformanceDisplay.AssessType assessType)
    {
        return m_statData[(int)assessType].m_numSlowReactions;
    }

    public float GetReactionSpeed(int target, PerformanceDisplay.AssessType assessType)
    {
        return m_statData[(int)assessType].m_reactionSpeed[target];
    }

    /// <summary>
    /// Returns the live array, not a copy; its length can exceed the overall total when an earlier,
    /// larger SetTotal sized it.
    /// </summary>
    public float[] GetReactionTimesList(PerformanceDisplay.AssessType assessType)
    {
        return m_statData[(int)assessType].m_reactionSpeed;
    }

    public float GetAccuracy(int target, PerformanceDisplay.AssessType assessType)
    {
        return m_statData[(int)assessType].m_accuracy[target];
    }

    public float[] GetAccuracyList(PerformanceDisplay.AssessType assessType)
    {
        return m_statData[(int)assessType].m_accuracy;
    }

    public int GetNumOverShoots(PerformanceDisplay.AssessType assessType)
    {
        return m_statData[(int)assessType].m_numOverShoots;
    }

    public int GetNumUnderShoots(PerformanceDisplay.AssessType assessType)
    {
        return m_statData[(int)assessType].m_numUnderShoots;
    }

    public int GetNumPreEmpts(PerformanceDisplay.AssessType assessType)
    {
        return m_statData[(int)assessType].m_numPreEmpts;
    }

    public bool[] GetPreemptsBooleanList(PerformanceDisplay.AssessType assessType)
    {
        return m_statData[(int)assessType].m_premptTargets;
    }

    public bool[] GetOvershootsBooleanList(PerformanceDisplay.AssessType assessType)
    {
        return m_statData[(int)assessType].m_overshootTargets;
    }

    public bool[] GetUndershootsBooleanList(PerformanceDisplay.AssessType assessType)
    {
        return m_statData[(int)assessType].m_undershootTargets;
    }

    public bool[] GetSlowReactionsBooleanList(PerformanceDisplay.AssessType assessType)
    {
        return m_statData[(int)assessType].m_slowReactionsTargets;
    }

    /// <summary>
    /// A target scores only when none of its four flags is set; accuracy and speed play no part.
    /// Example: a total of 5 gives targets 1 to 4, and with target 2 overshot and target 4 slow,
    /// the score is 2.
    /// </summary>
    public int GetScore(PerformanceDisplay.AssessType assessType)
    {
        // Dummy target starts at 0, so loop from 1
        int score = 0;
        for( int i = 1; i < m_statData[(int)assessType].m_overallTotal; i++ )
        {
            if( !m_statData[(int)assessType].m_premptTargets[i] 
                && !m_statData[(int)assessType].m_overshootTargets[i] 
                && !m_statData[(int)assessType].m_undershootTargets[i] 
                && !m_statData[(int)assessType].m_slowReactionsTargets[i] )
            {
                score++;
            }
        }
        return score;
    }

    /// <summary>
    /// Includes the dummy target, so the real target count is one less.
    /// </summary>
    public int GetOverallTotal(PerformanceDisplay.AssessType assessType)
    {
        return m_statData[(int)assessType].m_overallTotal;
    }
}
