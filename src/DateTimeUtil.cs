using System;

public static class DateTimeUtil
{
    /// <summary>
    /// Now as GameManager's millisecond stamp, the form saved under "offline".
    /// </summary>
    public static string GetTimeStamp()
    {
        return GameManager.Instance.ConvertDateTimeToInt(DateTime.Now).ToString();
    }

    public static DateTime GetTime(string timeStamp)
    {
        return GameManager.Instance.ConvertStringToDateTime(timeStamp);
    }

    /// <summary>
    /// Seconds as "hh:mm:ss".
    /// </summary>
    public static string ParseTimeSeconds(int seconds, int format = 0)
    {
        TimeSpan span = TimeSpan.FromSeconds(seconds);
        return ((int)span.TotalHours).ToString("00") + ":" + span.Minutes.ToString("00") + ":" + span.Seconds.ToString("00");
    }
}
