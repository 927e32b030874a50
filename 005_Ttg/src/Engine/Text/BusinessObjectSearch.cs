/*
 * Searches a fixed set of business objects for a string, one match at a time, across a chosen list
 * of their string properties, and can replace the current match in place. A cursor made of object
 * index, property index and character offset persists between calls. Each Find resumes right after
 * the previous match and walks the properties in the given order before moving on to the next
 * object. Replace works on the match that the last Find left in foundIndex and moves the cursor
 * past the inserted text. Reset rewinds the cursor to the first object for a new search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.Engine.Text
{
    public sealed class BusinessObjectSearch
    {
        #region fields/constructors

        private readonly IList<BusinessObject> businessObjects;
        /// <summary>
        /// Resolved once from the runtime type of the first object, or from BusinessObject itself
        /// when the list is empty. Names that don't exist on that type, or that aren't String
        /// properties, are dropped without error, so every object is read through that one type's
        /// properties.
        /// </summary>
        private readonly IList<PropertyInfo> properties;
        private string currentSearchText;
        private Int32 currentBusinessObjectIndex;
        private Int32 currentPropertyIndex;
        private Int32 currentTextIndex;
        private Int32 foundIndex;
        /// <summary>
        /// Sets how long the span a Replace overwrites is. Null right after a Find means the search
        /// text's length. After a Replace it holds the inserted text, so repeated Replace calls
        /// without a new Find keep overwriting the same spot.
        /// </summary>
        private String lastReplaceText = String.Empty;

        public BusinessObjectSearch(IEnumerable<BusinessObject> businessObjects, IEnumerable<String> propertyNames)
        {
            Release.Validate<ArgumentNullException>(businessObjects != null);
            Release.Validate<ArgumentNullException>(propertyNames != null);
            this.businessObjects = businessObjects.ToList();
            properties = (from propertyName in propertyNames
                          select new { propertyName, type = this.businessObjects.Count > 0 ? this.businessObjects[0].GetType() : typeof(BusinessObject) } into x
                          select new { x, property = x.type.GetProperty(x.propertyName) } into x
                          where (x.property != null) && (x.property.PropertyType == typeof(String))
                          select x.property).ToList();
            Reset();
        }

        #endregion

        #region properties

        public String CurrentText { get; private set; }

        public Int32 FoundIndex
        {
            get { return foundIndex; }
        }

        public BusinessObject CurrentBusinessObject
        {
            get { return currentBusinessObjectIndex >= 0 && currentBusinessObjectIndex < businessObjects.Count ? businessObjects[currentBusinessObjectIndex] : null; }
        }

        #endregion

        #region methods

        public Boolean Find(String searchText, StringComparison comparison = StringComparison.CurrentCulture)
        {
            Release.Validate<ArgumentNullException>(searchText != null);
            Release.Validate<ArgumentException>(searchText != String.Empty);
            currentSearchText = searchText;
            while (currentBusinessObjectIndex < businessObjects.Count)
            {
                BusinessObject businessObject = businessObjects[currentBusinessObjectIndex];
                while (currentPropertyIndex < properties.Count)
                {
                    String text = (String)properties[currentPropertyIndex].GetValue(businessObject, null);
                    foundIndex = -1;
                    // Skips the property when its value is null or the rest of it is too short to
                    // hold the search text. For example, "abcabc" searched for "bc" matches at 1
                    // and then at 4; after that the offset 6 plus length 2 exceeds 6, so the
                    // search moves on to the next property.
                    if (text != null && (currentTextIndex + currentSearchText.Length) <= text.Length)
                    {
                        foundIndex = text.IndexOf(currentSearchText, currentTextIndex, comparison);
                        if (foundIndex >= 0)
                        {
                            currentTextIndex = foundIndex + currentSearchText.Length;
                            CurrentText = text;
                            lastReplaceText = null;
                            return true;
                        }
                    }
                    currentTextIndex = 0;
                    currentPropertyIndex++;
                }
                currentPropertyIndex = 0;
                currentBusinessObjectIndex++;
            }
            CurrentText = String.Empty;
            return false;
        }

        public Boolean Replace(String replaceText, Boolean autoSave = false)
        {
            Release.Validate<ArgumentNullException>(replaceText != null);
            if (lastReplaceText == null)
            {
                lastReplaceText = currentSearchText;
            }
            if (foundIndex < 0)
            {
                return false;
            }
            BusinessObject businessObject = businessObjects[currentBusinessObjectIndex];
            PropertyInfo property = properties[currentPropertyIndex];
            String text = (String)property.GetValue(businessObject, null);
            String newText = text.Substring(0, foundIndex) + replaceText;
            // End of the span being overwritten. Example: "abcabc" matched "bc" at 1 and is
            // replaced by "XYZ", so the prefix "a" plus "XYZ" plus the suffix from 3 gives
            // "aXYZabc". The cursor becomes 3 + (3 − 2) = 4, just past "XYZ", so the next Find
            // doesn't rematch inside the new text.
            Int32 textStartIndex = foundIndex + lastReplaceText.Length;
            if (textStartIndex < text.Length)
            {
                newText += text.Substring(textStartIndex);
            }
            property.SetValue(businessObject, newText, null);
            currentTextIndex = textStartIndex + (replaceText.Length - lastReplaceText.Length);
            CurrentText = newText;
            if (autoSave)
            {
                businessObject.Save();
            }
            lastReplaceText = replaceText;
            return true;
        }

        public void Reset()
        {
            currentSearchText = String.Empty;
            currentBusinessObjectIndex = 0;
            currentPropertyIndex = 0;
            currentTextIndex = 0;
            CurrentText = String.Empty;
        }

        #endregion
    }
}
