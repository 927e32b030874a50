/*
 * Wraps a name and a type as a flat, leaf-level IBoundProperty. Both name members return the given
 * name, the type comes from the constructor, and the structural members report no parent, no
 * children, not a list and not an aggregate.
 */
using System;
using System.Collections.Generic;
using DevExpress.Data;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class BoundPropertyData : IBoundProperty {
        readonly string propertyName;
        readonly Type propertyType;
        public BoundPropertyData(string propertyName, Type propertyType) {
            this.propertyName = propertyName;
            this.propertyType = propertyType;
        }

        /// <summary>
        /// Throws rather than returning an empty list, so callers must check HasChildren, which is
        /// always false here, before reading Children.
        /// </summary>
        public List<IBoundProperty> Children { get { throw new NotSupportedException(); } }
        public string DisplayName { get { return propertyName; } }
        public bool HasChildren { get { return false; } }
        public bool IsAggregate { get { return false; } }
        public bool IsList { get { return false; } }
        public string Name { get { return propertyName; } }
        public IBoundProperty Parent { get { return null; } }
        public Type Type { get { return propertyType; } }
    }
}
