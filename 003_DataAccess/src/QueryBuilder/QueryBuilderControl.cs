/*
 * Hosts a query builder view in a WPF control and exposes switches for showing each pane and for
 * light mode as dependency properties. The static constructor registers each property with its
 * default and a change callback. The constructor sets an inheritable, read-only attached property
 * on the control itself, so any element inside it can find the control through GetQueryBuilder. It
 * also creates four commands whose can-execute checks are virtual and return false here, so these
 * commands stay disabled unless a derived class overrides the checks.
 */
using System.Data;
using System.Windows;
using System.Windows.Input;

using DevExpress;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.DataAccess.Native;
using DevExpress.Mvvm.POCO;

using DevExpress.Xpf.DataAccess.Native.Editors;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;
using System.Windows.Markup;
using DevExpress.Data;

namespace DevExpress.Xpf.DataAccess.QueryBuilder {
	[ContentProperty("View")]
	public class QueryBuilderControl : Control<QueryBuilderControl> {
		public static readonly DependencyProperty QueryBuilderProperty;
		/// <summary>
		/// The key is private, so only SetQueryBuilder can write the attached value; outside code
		/// can only read it through QueryBuilderProperty.
		/// </summary>
		static readonly DependencyPropertyKey QueryBuilderPropertyKey;

		public static readonly DependencyProperty ViewProperty;
		public static readonly DependencyProperty ShowTablesPaneProperty;
		public static readonly DependencyProperty ShowSqlPaneProperty;
		public static readonly DependencyProperty ShowColumnsPaneProperty;
		public static readonly DependencyProperty ShowGridPaneProperty;
		public static readonly DependencyProperty UseLightModeProperty;

		public QueryBuilderViewBase View {
			get { return (QueryBuilderViewBase)GetValue(ViewProperty); }
			set { SetValue(ViewProperty, value); }
		}

		public bool ShowTablesPane {
			get { return (bool)GetValue(ShowTablesPaneProperty); }
			set { SetValue(ShowTablesPaneProperty, value); }
		}

		public bool ShowSqlPane {
			get { return (bool)GetValue(ShowSqlPaneProperty); }
			set { SetValue(ShowSqlPaneProperty, value); }
		}

		public bool ShowColumnsPane {
			get { return (bool)GetValue(ShowColumnsPaneProperty); }
			set { SetValue(ShowColumnsPaneProperty, value); }
		}

		public bool ShowGridPane {
			get { return (bool)GetValue(ShowGridPaneProperty); }
			set { SetValue(ShowGridPaneProperty, value); }
		}

		public bool UseLightMode {
			get { return (bool)GetValue(UseLightModeProperty); }
			set { SetValue(UseLightModeProperty, value); }
		}

		/// <summary>
		/// Returns null for an element that is not inside a QueryBuilderControl, because the
		/// registered default is null.
		/// </summary>
		public static QueryBuilderControl GetQueryBuilder(FrameworkElement d) {
			return (QueryBuilderControl)d.GetValue(QueryBuilderProperty);
		}

		void SetQueryBuilder(FrameworkElement d, QueryBuilderControl value) {
			d.SetValue(QueryBuilderPropertyKey, value);
		}

		public ICommand PreviewResultsCommand { get; private set; }
		public ICommand EditFilterCommand { get; private set; }
		public ICommand EditParametersCommand { get; private set; }
		public ICommand EditExpressionCommand { get; private set; }

		static QueryBuilderControl() {
			// Defaults are View null, all four panes shown (true) and light mode off (false). The
			// Inherits option makes the attached value set on the control flow down to its
			// descendant elements.
			DependencyPropertyRegistrator<QueryBuilderControl>.New()
				.Register(d => d.View, out ViewProperty, null, d => d.OnViewChanged())
				.Register(d => d.ShowTablesPane, out ShowTablesPaneProperty, true, d => d.OnShowTablesPaneChanged())
				.Register(d => d.ShowSqlPane, out ShowSqlPaneProperty, true, d => d.OnShowSqlPaneChanged())
				.Register(d => d.ShowColumnsPane, out ShowColumnsPaneProperty, true, d => d.OnShowColumnsPaneChanged())
				.Register(d => d.ShowGridPane, out ShowGridPaneProperty, true, d => d.OnShowGridPaneChanged())
				.Register(d => d.UseLightMode, out UseLightModeProperty, false, d => d.OnUseLightModeChanged())
				.RegisterAttachedReadOnly(d => GetQueryBuilder(d), out QueryBuilderPropertyKey, out QueryBuilderProperty, null, FrameworkPropertyMetadataOptions.Inherits);
		}

		public QueryBuilderControl() {
			// Setting the inheritable value on itself is what makes GetQueryBuilder on any
			// descendant return this control.
			SetQueryBuilder(this, this);
			// Each command is built from an action and a can-execute delegate; the can-execute
			// checks below return false unless overridden.
			PreviewResultsCommand = DelegateCommandFactory.Create(ShowPreviewResults, CanShowPreviewResults);
			EditFilterCommand = DelegateCommandFactory.Create(EditFilter, CanEditFilter);
			EditParametersCommand = DelegateCommandFactory.Create(EditParameters, CanEditParameters);
			EditExpressionCommand = DelegateCommandFactory.Create(EditExpression, CanEditExpression);
		}

		void ShowPreviewResults() { }
		protected virtual bool CanShowPreviewResults() { return false; }

		void EditFilter() { }
		protected virtual bool CanEditFilter() { return false; }

		void EditParameters() { }
		protected virtual bool CanEditParameters() { return false; }

		void EditExpression() { }
		protected virtual bool CanEditExpression() { return false; }

		/// <summary>
		/// These run through the callbacks registered in the static constructor, after the matching
		/// property changes; derived controls override them to react.
		/// </summary>
		protected virtual void OnShowTablesPaneChanged() { }
		protected virtual void OnShowSqlPaneChanged() { }
		protected virtual void OnShowColumnsPaneChanged() { }
		protected virtual void OnShowGridPaneChanged() { }
		void OnUseLightModeChanged() { }

		void OnViewChanged() {
			var view = View;
		}
	}
}
