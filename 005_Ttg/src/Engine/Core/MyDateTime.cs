using System;

namespace Jalbebex.Ttg.Engine.Core
{
    /// <summary>
    /// The clock of the application.
    /// </summary>
    public static class MyDateTime
    {
        public static DateTime Now
        {
            get { return DateTime.Now; }
        }

        public static DateTime Today
        {
            get { return DateTime.Today; }
        }
    }
}
