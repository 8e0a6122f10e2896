using System;
using Selvivik.Data;

namespace Selvivik.Common
{
    /// <summary>
    /// The signed-in user's use of the program, as its trial records it.
    /// </summary>
    public class UserManager
    {
        /// <summary>
        /// The whole days since the trial started; with no recorded start, the most there can be,
        /// so the trial counts as used up.
        /// </summary>
        public int GetValidDays()
        {
            DateTime? start = TrialValidator.Instance.StartTime;
            if (start == null)
                return int.MaxValue;
            return (int)(DateTime.Now - start.Value).TotalDays;
        }
    }
}
