/*
 * Supplies a parsed filter criteria from XAML, first registering EnumType with the enum processing
 * helper.
 */
using System;
using System.Collections.Generic;
using System.Windows.Markup;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpf.Diagram.Native {
    public class EnumFilterCriteria : MarkupExtension {
        readonly HashSet<Type> registeredTypes;
        public string CriteriaString { get; set; }
        public Type EnumType { get; set; }
        public EnumFilterCriteria() {
            this.registeredTypes = new HashSet<Type>();
        }
        public override object ProvideValue(IServiceProvider serviceProvider) {
            // Add runs before IsEnum, so a type is recorded whether or not it is an enum.
            // Registration happens at most once per instance, while parsing happens on every call.
            if(registeredTypes.Add(EnumType) && EnumType.IsEnum)
                EnumProcessingHelper.RegisterEnum(EnumType);
            return CriteriaOperator.Parse(CriteriaString);
        }
    }
}
