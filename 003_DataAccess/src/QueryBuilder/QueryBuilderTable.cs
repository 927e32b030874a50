/*
 * Wraps one table's SelectionItemData as a POCO view model for the query builder. Create builds
 * the instance through ViewModelSource, so the virtual Selected property is overridden in a
 * generated subtype. Id, Name and Selected read or write straight through to the wrapped data,
 * while IsMissing is copied once at construction.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

using DevExpress.Data;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;

namespace DevExpress.Xpf.DataAccess.QueryBuilder {
	[POCOViewModel]
	public class QueryBuilderTable {
		readonly IDisplayNameProvider displayNameProvider;
		internal readonly SelectionItemData TableItemData;
		readonly ObservableCollection<QueryBuilderColumn> columns;

		public static QueryBuilderTable Create(SelectionItemData tableItemData, IDisplayNameProvider displayNameProvider) {
			return ViewModelSource.Create(() => new QueryBuilderTable(tableItemData, displayNameProvider));
		}
		protected QueryBuilderTable(SelectionItemData tableItemData, IDisplayNameProvider displayNameProvider) {
			TableItemData = tableItemData;
			this.displayNameProvider = displayNameProvider;
			columns = new ObservableCollection<QueryBuilderColumn>();
			IsMissing = tableItemData.IsMissing;
		}
		public int Id { get { return TableItemData.Id; } }
		public string Name { get { return TableItemData.Name; } }
		/// <summary>
		/// Falls back to Name when there is no provider or the provider returns null; the provider
		/// gets a one-element path holding only the table name.
		/// </summary>
		public string DisplayName { get { return displayNameProvider?.GetFieldDisplayName(new[] { Name }) ?? Name; } }
		public virtual Nullable<bool> Selected { get { return TableItemData.Selected; } set { TableItemData.Selected = value; } }
		public bool IsMissing { get; private set; }
		public ObservableCollection<QueryBuilderColumn> Columns { get { return columns; } }
	}
}
