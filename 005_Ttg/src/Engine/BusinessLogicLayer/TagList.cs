using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace Jalbebex.Ttg.Engine.BusinessLogicLayer
{
    /// <summary>
    /// Re-listing IEnumerable&lt;string&gt; and IEnumerable makes the interfaces use the
    /// GetEnumerator members below, so foreach and LINQ see the object's tags. Every other member
    /// is hidden with new. Code holding this as List&lt;string&gt;, IList&lt;string&gt; or
    /// ICollection&lt;string&gt; reaches the base list, which this class never fills.
    /// </summary>
    public sealed class TagList : List<string>, IEnumerable<string>, IEnumerable
    {
        private readonly BusinessObject businessObject;

        public TagList(BusinessObject businessObject)
        {
            this.businessObject = businessObject;
        }
        
        public new int Count
        {
            get
            {
                // The count comes from the business object, not from the base list.
                return this.businessObject.GetTagCount();
            }
        }

        /// <summary>
        /// Tags have no positions, so every index-based member throws NotSupportedException.
        /// </summary>
        public new string this[int index]
        {
            get { throw new NotSupportedException("'Indexer Getter' is not supported."); }
            set { throw new NotSupportedException("'Indexer Setter' is not supported."); }
        }

        public new int IndexOf(string tag)
        {
            throw new NotSupportedException("'IndexOf' is not supported.");
        }

        public new void Insert(int index, string tag)
        {
            throw new NotSupportedException("'Insert' is not supported.");
        }

        public new void RemoveAt(int index)
        {
            throw new NotSupportedException("'RemoveAt' is not supported.");
        }

        public new void CopyTo(string[] array, int arrayIndex)
        {
            throw new NotSupportedException("'CopyTo' is not supported.");
        }

        public new void Add(string tag)
        {
            this.businessObject.SetTag(tag);
        }

        public new void AddRange(IEnumerable<string> tags)
        {
            // SetTag is called once per tag; how duplicates are handled is up to SetTag.
            foreach (var tag in tags)
            {
                this.businessObject.SetTag(tag);
            }
        }

        public new void Clear()
        {
            this.businessObject.ClearAllTags();
        }

        public new bool Contains(string tag)
        {
            return this.businessObject.IsTagSet(tag);
        }

        public new bool Remove(string tag)
        {
            return this.businessObject.ClearTag(tag);
        }

        public new IEnumerator<string> GetEnumerator()
        {
            // Each element from GetAllTags is cast to string as it is enumerated.
            return this.businessObject.GetAllTags().Cast<string>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
