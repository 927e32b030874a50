/*
 * A binding converter that copies a TagList into a List<object> for the target. ConvertBack adds
 * the returned items to the TagList remembered from the last Convert.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;


namespace Jalbebex.Ttg.Engine.BusinessLogicLayer
{
    public class TagsConverter : IValueConverter
    {
        /// <summary>
        /// Shared between Convert and ConvertBack, so one instance used by several bindings writes
        /// back to whichever list it converted last.
        /// </summary>
        private TagList tagList;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value casts without error, so a missing tag list yields null.
            this.tagList = (TagList)value;
            var tags = this.tagList;
            if (tags == null)
            {
                return null;
            }

            return tags.Cast<object>().ToList();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return this.tagList;
            }

            // Expects a List<object> of strings. The items are added, not substituted, so tags
            // already set stay. With no remembered list nothing is added and null is returned.
            this.tagList?.AddRange(((List<object>)value).Cast<string>());
            return this.tagList;
        }
    }
}
