namespace Selvivik.Data {
    using System;
    using System.Globalization;

    public partial class TreeModelData
    {
        /// <summary>
        /// Reads a date stored as text (DateTime.ToString() of the machine that wrote it): the
        /// current culture first, then the invariant one. Text that neither reads throws, so a
        /// licence or trial date that cannot be read never passes a check.
        /// </summary>
        public DateTime ParseRequestDate(string text)
        {
            DateTime value;
            if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out value)
                || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
                return value;
            throw new FormatException("Not a date: " + text);
        }

        /// <summary>
        /// A date read from the repository, brought to the precision a stored date has (milliseconds).
        /// </summary>
        public DateTime ParseRequestDate(DateTime date)
        {
            return new DateTime(date.Ticks - date.Ticks % TimeSpan.TicksPerMillisecond, date.Kind);
        }
    }
}
