// Stand-in for the DevExpress class DevExpress.Mvvm.DataAnnotations.ClassMetadataBuilder.
using System;
using System.Collections.Generic;

namespace DevExpress.Mvvm.DataAnnotations {
	public class ClassMetadataBuilder<T> : DevExpress.Mvvm.Native.IAttributeBuilderInternal<ClassMetadataBuilder<T>> {
		readonly Dictionary<Type, Attribute> attributes = new Dictionary<Type, Attribute>();
		public IEnumerable<Attribute> Attributes { get { return attributes.Values; } }
		ClassMetadataBuilder<T> DevExpress.Mvvm.Native.IAttributeBuilderInternal<ClassMetadataBuilder<T>>.AddOrReplaceAttribute<TAttribute>(TAttribute attribute) {
			attributes[typeof(TAttribute)] = attribute;
			return this;
		}
	}
}
