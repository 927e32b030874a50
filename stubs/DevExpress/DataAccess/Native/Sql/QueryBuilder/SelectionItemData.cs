// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.QueryBuilder.SelectionItemData.
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Native.Sql.QueryBuilder {
	public class SelectionItemData : BindableBase {
		public enum FKState {
			None,
			ForeignKey,
			PrimaryKey
		}
		string name;
		bool? selected;
		bool aggregated, groupedBy, sortedAsc, sortedDesc;
		public SelectionItemData() {
			JoinedTo = new BindingList<DevExpress.DataAccess.Sql.Join>();
			Parent = -1;
		}
		public int Id { get; set; }
		public int Parent { get; set; }
		public string Name {
			get { return name; }
			set {
				if(string.IsNullOrWhiteSpace(value))
					throw new ArgumentException("The name cannot be empty.");
				SetProperty(ref name, value, "Name");
			}
		}
		public bool IsMissing { get; set; }
		public FKState ForeignKey { get; set; }
		public bool? Selected { get { return selected; } set { SetProperty(ref selected, value, "Selected"); } }
		public bool Aggregated { get { return aggregated; } set { SetProperty(ref aggregated, value, "Aggregated"); } }
		public bool GroupedBy { get { return groupedBy; } set { SetProperty(ref groupedBy, value, "GroupedBy"); } }
		public bool SortedAsc { get { return sortedAsc; } set { SetProperty(ref sortedAsc, value, "SortedAsc"); } }
		public bool SortedDesc { get { return sortedDesc; } set { SetProperty(ref sortedDesc, value, "SortedDesc"); } }
		public DevExpress.Utils.PointFloat Position { get; set; }
		public SizeF Size { get; set; }
		public BindingList<DevExpress.DataAccess.Sql.Join> JoinedTo { get; private set; }
	}
}
