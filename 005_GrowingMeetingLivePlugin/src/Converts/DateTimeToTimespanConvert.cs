/*
 * Value converter that turns a MeetingListModel into text chosen by Status. Status 0 gives the
 * days, hours and minutes until StartTime, 1 gives the hours and minutes since StartTime, and 2
 * gives the formatted start date and time. Any other status gives an empty string.
 */
using Growing.MeetingLivePlugin.Models;
using System;
using System.Windows.Data;


namespace Growing.MeetingLivePlugin.Converts
{
    public class DateTimeToTimespanConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (null == value)
            {
                return string.Empty;
            }
            // Any non-null value must be a MeetingListModel, or this cast throws.
            MeetingListModel model = (MeetingListModel)value;
            string rltStr = string.Empty;
            switch (model.Status)
            {
                case 0:
                    TimeSpan ts = model.StartTime - DateTime.Now;
                    rltStr = string.Format("距开始还有{0}天{1}小时{2}分钟", ts.Days, ts.Hours, ts.Minutes);
                    break;
                case 1:
                    TimeSpan ts1 = DateTime.Now - model.StartTime;
                    // Days are left out, so 26 hours 5 minutes after the start this reads as 2
                    // hours 5 minutes.
                    rltStr = string.Format("已开始{0}小时{1}分钟", ts1.Hours, ts1.Minutes);
                    break;
                case 2:
                    rltStr = model.StartTime.ToString("yyyy年MM月dd日 HH:mm");
                    break;
            }
            return rltStr;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return false;
        }
    }
}
