/*
 * Adds a StoreAsCloneable extension for class metadata builders that adds or replaces a
 * StoreAsCloneableAttribute on the class and returns the same builder, so calls can be chained.
 */
using DevExpress.Diagram.Core.Native;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.Native;
using System.ComponentModel.DataAnnotations;

namespace DevExpress.Xpf.Diagram.Native {
	internal static class StoreAsClonableAttributeFluentAPIExtension {
		public static ClassMetadataBuilder<T> StoreAsCloneable<T>(this ClassMetadataBuilder<T> builder) {
			IAttributeBuilderInternal<ClassMetadataBuilder<T>> tBuilder = builder;
			tBuilder.AddOrReplaceAttribute(new StoreAsCloneableAttribute());
			return builder;
		}
	}
}
