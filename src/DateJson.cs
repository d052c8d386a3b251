/*
 * Holds date and time parts as strings for LitJson to fill; Date parses each part with int.Parse
 * into a DateTime.
 */
using System;

public class DateJson
    {
        public string year;
        public string month;
        public string day;
        public string hour;
        public string min;
        public string sec;
        public DateTime Date()
        {
            return new DateTime(int.Parse(this.year), int.Parse(this.month), int.Parse(this.day), int.Parse(this.hour), int.Parse(this.min), int.Parse(this.sec));
        }
    }
