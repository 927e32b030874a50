// Stand-in for the DevExpress interface DevExpress.Mvvm.Native.IAttributeBuilderInternal.
using System;

namespace DevExpress.Mvvm.Native {
	public interface IAttributeBuilderInternal<TBuilder> {
		TBuilder AddOrReplaceAttribute<TAttribute>(TAttribute attribute) where TAttribute : Attribute;
	}
}
