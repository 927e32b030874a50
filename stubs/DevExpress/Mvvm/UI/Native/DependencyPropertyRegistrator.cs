// Stand-in for the DevExpress class DevExpress.Mvvm.UI.Native.DependencyPropertyRegistrator.
using System;
using System.Linq.Expressions;
using System.Windows;

namespace DevExpress.Mvvm.UI.Native {
	public class DependencyPropertyRegistrator<T> where T : DependencyObject {
		public static DependencyPropertyRegistrator<T> New() {
			return new DependencyPropertyRegistrator<T>();
		}
		static string GetName(LambdaExpression expression) {
			var body = expression.Body is UnaryExpression u ? u.Operand : expression.Body;
			if(body is MemberExpression member)
				return member.Member.Name;
			var name = ((MethodCallExpression)body).Method.Name;
			return name.StartsWith("Get") ? name.Substring(3) : name;
		}
		static FrameworkPropertyMetadata Metadata<TProperty>(TProperty defaultValue, PropertyChangedCallback changed, FrameworkPropertyMetadataOptions options, CoerceValueCallback coerce = null) {
			return new FrameworkPropertyMetadata(defaultValue, options, changed, coerce);
		}
		static PropertyChangedCallback Callback(Action<T, DependencyPropertyChangedEventArgs> changed) {
			return changed == null ? null : new PropertyChangedCallback((d, e) => changed((T)d, e));
		}
		public DependencyPropertyRegistrator<T> Register<TProperty>(Expression<Func<T, TProperty>> property, out DependencyProperty propertyField, TProperty defaultValue, FrameworkPropertyMetadataOptions frameworkOptions = FrameworkPropertyMetadataOptions.None) {
			return Register(property, out propertyField, defaultValue, (Action<T, DependencyPropertyChangedEventArgs>)null, frameworkOptions);
		}
		public DependencyPropertyRegistrator<T> Register<TProperty>(Expression<Func<T, TProperty>> property, out DependencyProperty propertyField, TProperty defaultValue, Action<T> changedCallback, FrameworkPropertyMetadataOptions frameworkOptions = FrameworkPropertyMetadataOptions.None) {
			return Register(property, out propertyField, defaultValue, (d, e) => changedCallback(d), frameworkOptions);
		}
		public DependencyPropertyRegistrator<T> Register<TProperty>(Expression<Func<T, TProperty>> property, out DependencyProperty propertyField, TProperty defaultValue, Action<T, DependencyPropertyChangedEventArgs> changedCallback, FrameworkPropertyMetadataOptions frameworkOptions = FrameworkPropertyMetadataOptions.None) {
			propertyField = DependencyProperty.Register(GetName(property), typeof(TProperty), typeof(T), Metadata(defaultValue, Callback(changedCallback), frameworkOptions));
			return this;
		}
		public DependencyPropertyRegistrator<T> Register<TProperty>(Expression<Func<T, TProperty>> property, out DependencyProperty propertyField, TProperty defaultValue, Action<T, TProperty, TProperty> changedCallback, Func<T, TProperty, TProperty> coerceCallback, FrameworkPropertyMetadataOptions frameworkOptions = FrameworkPropertyMetadataOptions.None) {
			propertyField = DependencyProperty.Register(GetName(property), typeof(TProperty), typeof(T), Metadata(defaultValue,
				changedCallback == null ? null : new PropertyChangedCallback((d, e) => changedCallback((T)d, (TProperty)e.OldValue, (TProperty)e.NewValue)), frameworkOptions,
				coerceCallback == null ? null : new CoerceValueCallback((d, v) => coerceCallback((T)d, (TProperty)v))));
			return this;
		}
		public DependencyPropertyRegistrator<T> RegisterReadOnly<TProperty>(Expression<Func<T, TProperty>> property, out DependencyPropertyKey propertyFieldKey, out DependencyProperty propertyField, TProperty defaultValue, FrameworkPropertyMetadataOptions frameworkOptions = FrameworkPropertyMetadataOptions.None) {
			return RegisterReadOnly(property, out propertyFieldKey, out propertyField, defaultValue, (Action<T, DependencyPropertyChangedEventArgs>)null, frameworkOptions);
		}
		public DependencyPropertyRegistrator<T> RegisterReadOnly<TProperty>(Expression<Func<T, TProperty>> property, out DependencyPropertyKey propertyFieldKey, out DependencyProperty propertyField, TProperty defaultValue, Action<T> changedCallback, FrameworkPropertyMetadataOptions frameworkOptions = FrameworkPropertyMetadataOptions.None) {
			return RegisterReadOnly(property, out propertyFieldKey, out propertyField, defaultValue, (d, e) => changedCallback(d), frameworkOptions);
		}
		public DependencyPropertyRegistrator<T> RegisterReadOnly<TProperty>(Expression<Func<T, TProperty>> property, out DependencyPropertyKey propertyFieldKey, out DependencyProperty propertyField, TProperty defaultValue, Action<T, DependencyPropertyChangedEventArgs> changedCallback, FrameworkPropertyMetadataOptions frameworkOptions = FrameworkPropertyMetadataOptions.None) {
			propertyFieldKey = DependencyProperty.RegisterReadOnly(GetName(property), typeof(TProperty), typeof(T), Metadata(defaultValue, Callback(changedCallback), frameworkOptions));
			propertyField = propertyFieldKey.DependencyProperty;
			return this;
		}
		public DependencyPropertyRegistrator<T> RegisterAttached<TOwner, TProperty>(Expression<Func<TOwner, TProperty>> getMethodName, out DependencyProperty propertyField, TProperty defaultValue, FrameworkPropertyMetadataOptions frameworkOptions = FrameworkPropertyMetadataOptions.None) {
			return RegisterAttached(getMethodName, out propertyField, defaultValue, (Action<TOwner, DependencyPropertyChangedEventArgs>)null, frameworkOptions);
		}
		public DependencyPropertyRegistrator<T> RegisterAttached<TOwner, TProperty>(Expression<Func<TOwner, TProperty>> getMethodName, out DependencyProperty propertyField, TProperty defaultValue, Action<TOwner, DependencyPropertyChangedEventArgs> changedCallback, FrameworkPropertyMetadataOptions frameworkOptions = FrameworkPropertyMetadataOptions.None) {
			propertyField = DependencyProperty.RegisterAttached(GetName(getMethodName), typeof(TProperty), typeof(T),
				new FrameworkPropertyMetadata(defaultValue, frameworkOptions, changedCallback == null ? null : new PropertyChangedCallback((d, e) => changedCallback((TOwner)(object)d, e))));
			return this;
		}
		public DependencyPropertyRegistrator<T> Register<TProperty>(Expression<Func<T, TProperty>> property, out DependencyProperty propertyField) {
			return Register(property, out propertyField, default(TProperty));
		}
		public DependencyPropertyRegistrator<T> RegisterReadOnly<TProperty>(Expression<Func<T, TProperty>> property, out DependencyPropertyKey propertyFieldKey, out DependencyProperty propertyField) {
			return RegisterReadOnly(property, out propertyFieldKey, out propertyField, default(TProperty));
		}
		public DependencyPropertyRegistrator<T> AddOwner<TProperty>(Expression<Func<T, TProperty>> property, out DependencyProperty propertyField, DependencyProperty sourceProperty, TProperty defaultValue, FrameworkPropertyMetadataOptions frameworkOptions = FrameworkPropertyMetadataOptions.None) {
			propertyField = sourceProperty.AddOwner(typeof(T), new FrameworkPropertyMetadata(defaultValue, frameworkOptions));
			return this;
		}
		public DependencyPropertyRegistrator<T> RegisterAttachedReadOnly<TOwner, TProperty>(Expression<Func<TOwner, TProperty>> getMethodName, out DependencyPropertyKey propertyFieldKey, out DependencyProperty propertyField, TProperty defaultValue, FrameworkPropertyMetadataOptions frameworkOptions = FrameworkPropertyMetadataOptions.None) {
			propertyFieldKey = DependencyProperty.RegisterAttachedReadOnly(GetName(getMethodName), typeof(TProperty), typeof(T), new FrameworkPropertyMetadata(defaultValue, frameworkOptions));
			propertyField = propertyFieldKey.DependencyProperty;
			return this;
		}
		public DependencyPropertyRegistrator<T> RegisterAttachedReadOnly<TProperty>(Expression<Func<FrameworkElement, TProperty>> getMethodName, out DependencyPropertyKey propertyFieldKey, out DependencyProperty propertyField, TProperty defaultValue, FrameworkPropertyMetadataOptions frameworkOptions = FrameworkPropertyMetadataOptions.None) {
			return RegisterAttachedReadOnly<FrameworkElement, TProperty>(getMethodName, out propertyFieldKey, out propertyField, defaultValue, frameworkOptions);
		}
		public DependencyPropertyRegistrator<T> OverrideMetadata<TProperty>(DependencyProperty property, TProperty defaultValue, Action<T> changedCallback) {
			property.OverrideMetadata(typeof(T), new FrameworkPropertyMetadata(defaultValue, (d, e) => changedCallback((T)d)));
			return this;
		}
		public DependencyPropertyRegistrator<T> FixPropertyValue(DependencyProperty property, object value) {
			property.OverrideMetadata(typeof(T), new FrameworkPropertyMetadata(value, null, (d, v) => value));
			return this;
		}
		public DependencyPropertyRegistrator<T> OverrideMetadata<TProperty>(DependencyProperty property, TProperty defaultValue) {
			property.OverrideMetadata(typeof(T), new FrameworkPropertyMetadata(defaultValue));
			return this;
		}
		public DependencyPropertyRegistrator<T> OverrideMetadata(DependencyProperty property, Action<T> changedCallback) {
			property.OverrideMetadata(typeof(T), new FrameworkPropertyMetadata(property.DefaultMetadata.DefaultValue, (d, e) => changedCallback((T)d)));
			return this;
		}
		class StyleKeyOwner : FrameworkElement {
			public static DependencyProperty Key { get { return DefaultStyleKeyProperty; } }
		}
		public DependencyPropertyRegistrator<T> OverrideDefaultStyleKey() {
			StyleKeyOwner.Key.OverrideMetadata(typeof(T), new FrameworkPropertyMetadata(typeof(T)));
			return this;
		}
	}
}
