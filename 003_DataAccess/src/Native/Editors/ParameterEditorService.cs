/*
 * Supplies parameter type names and the list of parameter types from the shared
 * ListsWithNamesValues.ParameterTypes table. Both methods ignore the context name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.DataAccess.UI;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    class ParameterEditorService : IParameterEditorService {
        static readonly Type DefaultType = typeof(object);

        string IParameterEditorService.GetDisplayNameByParameterType(string contextName, Type type) {
            // A null type falls back to the full name of object. A type missing from the table
            // returns its own full name.
            if(type == null)
                return DefaultType.FullName;
            string value;
            if(!ListsWithNamesValues.ParameterTypes.TryGetValue(type, out value))
                return type.FullName;
            return value;
        }
        Dictionary<Type, string> IParameterEditorService.GetParameterTypes(string contextName) {
            // ToDictionary builds a new dictionary, so callers may change the result without
            // altering the shared table.
            return ListsWithNamesValues.ParameterTypes.ToDictionary(x => x.Key, x => x.Value);
        }
    }
}
