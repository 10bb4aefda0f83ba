namespace GarvoNia.Common.Util
{
    /// <summary>
    /// How the time of a recorded sample is shown: elapsed from the run's start in seconds,
    /// minutes, hours or days and clock time, or as the date and time of day.
    /// </summary>
    public class DataTimeFormat
    {
        /// <summary>
        /// Stored in the settings as its number, so existing values keep their numbers.
        /// </summary>
        public enum DataFormat
        {
            ElapsedRunTimeMilliseconds,
            ElapsedRunTimeMin,
            ElapsedRunTimeHour,
            ElapsedRunTimeDayHourMinuteSecond,
            DateTimeDayMonth,
            DateTimeMonthDay,
        }

        private readonly DataFormat _format;

        public DataTimeFormat(DataFormat format)
        {
            _format = format;
        }

        public DataFormat Format
        {
            get { return _format; }
        }

        /// <summary>
        /// The text of the time-format picker and of the time axis' title.
        /// </summary>
        public override string ToString()
        {
            switch (_format)
            {
                case DataFormat.ElapsedRunTimeMilliseconds:
                    return "Elapsed Time (seconds)";
                case DataFormat.ElapsedRunTimeMin:
                    return "Elapsed Time (minutes)";
                case DataFormat.ElapsedRunTimeHour:
                    return "Elapsed Time (hours)";
                case DataFormat.ElapsedRunTimeDayHourMinuteSecond:
                    return "Elapsed Time (d hh:mm:ss)";
                case DataFormat.DateTimeDayMonth:
                    return "Date and Time (dd-mm-yy)";
                case DataFormat.DateTimeMonthDay:
                    return "Date and Time (mm-dd-yy)";
            }
            return _format.ToString();
        }

        /// <summary>
        /// Equal to another DataTimeFormat, a DataFormat or its number with the same format.
        /// </summary>
        public override bool Equals(object obj)
        {
            DataTimeFormat other = obj as DataTimeFormat;
            if (other != null)
                return other._format == _format;
            if (obj is DataFormat)
                return (DataFormat)obj == _format;
            if (obj is int)
                return (int)obj == (int)_format;
            return false;
        }

        public override int GetHashCode()
        {
            return _format.GetHashCode();
        }
    }
}
