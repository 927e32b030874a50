/*
 * Swaps DevExpress grid rows and cells for subclasses that always report themselves as not
 * selected to conditional formatting. TableViewEx installs GridTableViewBehaviorEx, which makes
 * every row's data a RowDataEx. When a RowDataEx needs its visual element and its view is a
 * TableViewEx, it calls back into CreateRowElementEx. That method reaches the behavior's
 * non-public CreateElement through reflection and hands it a factory for RowControlEx.
 * RowControlEx builds a CellsControlEx, and that control builds a LightweightCellEditorEx for each
 * cell.
 */
using DevExpress.Xpf.Core.ConditionalFormatting.Native;
using DevExpress.Xpf.Core.Internal;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.Native;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;

namespace Jalbebex.Ttg.Controls
{
	public class TableViewEx : TableView
	{
		#region Static readonly attributes
		/// <summary>
		/// One helper is shared by every TableViewEx. CreateRowElementEx calls it on each row
		/// element it creates to look up the delegate for CreateElement.
		/// </summary>
		private static readonly ReflectionHelper ReflectionHelper = new ReflectionHelper();
		#endregion

		#region Properties

		/// <summary>
		/// Binds the non-public instance method CreateElement of TableViewBehavior as an open
		/// delegate, so the behavior is passed as the first argument. It then calls that delegate
		/// with two factories and UseLightweightTemplates.Row. The first factory wraps this rowData
		/// in a RowControlEx, and the second makes a plain GridRow.
		/// </summary>
		internal FrameworkElement CreateRowElementEx(RowData rowData)
		{
			return ReflectionHelper.GetInstanceMethodHandler<
				Func<TableViewBehavior,
				 Func<FrameworkElement>,
				 Func<FrameworkElement>,
				 UseLightweightTemplates,
				 FrameworkElement>>(
				this.TableViewBehavior,
				"CreateElement",
				BindingFlags.Instance | BindingFlags.NonPublic,
				typeof(TableViewBehavior),
				null,
				null,
				true
			).Invoke(
				this.TableViewBehavior,
				() => new RowControlEx(rowData),
				() => new GridRow(),
				UseLightweightTemplates.Row
			);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Every other class in this file is reached from this override. Without it, rows fall back
		/// to the stock DevExpress data and controls.
		/// </summary>
		protected override DataViewBehavior CreateViewBehavior()
		{
			return new GridTableViewBehaviorEx(this);
		}
		#endregion
	}

	public class GridTableViewBehaviorEx : GridTableViewBehavior
	{
		#region Constructor
		public GridTableViewBehaviorEx(TableView view) : 
			base(view)
		{
		}
		#endregion
		#region Methods
		/// <summary>
		/// Each row data object this behavior creates is a RowDataEx, and updateSelectionState is
		/// always passed as true.
		/// </summary>
		protected override RowData CreateRowDataCore(DataTreeBuilder treeBuilder, Boolean updateOnlyData)
		{
			return new RowDataEx(treeBuilder, updateOnlyData, true);
		}
		#endregion
	}

	public class RowDataEx : RowData
	{
		#region Constructor
		public RowDataEx(DataTreeBuilder treeBuilder, Boolean updateOnlyData, Boolean updateSelectionState) : 
			base(treeBuilder, updateOnlyData, updateSelectionState, true)
		{
		}
		#endregion
		#region Methods
		/// <summary>
		/// Row data that belongs to any view other than a TableViewEx keeps the base element
		/// creation.
		/// </summary>
		protected override FrameworkElement CreateRowElement()
		{
			var view = base.View as TableViewEx;
			if (view != null)
			{
				return view.CreateRowElementEx(this);
			}
			return base.CreateRowElement();
		}
		#endregion
	}

	public class RowControlEx : RowControl, IConditionalFormattingClient<RowControl>
	{
		#region Constructor
		public RowControlEx(RowData rowData) : 
			base(rowData)
		{
		}
		#endregion
		#region Properties

		/// <summary>
		/// Explicit implementation that answers false to conditional formatting whatever the row's
		/// real selection state is.
		/// </summary>
		Boolean IConditionalFormattingClient<RowControl>.IsSelected
		{
			get { return false; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Replaces the cells container so that cells are created as LightweightCellEditorEx.
		/// </summary>
		protected override CellsControl CreateCellsControl(Func<RowData, IList<GridColumnData>> getCellDataFunc, 
			Func<BandsLayoutBase, IList<BandBase>> getBandsFunc)
		{
			return new CellsControlEx(this, getCellDataFunc, getBandsFunc);
		}
		#endregion
	}

	public class CellsControlEx : CellsControl
	{
		#region Constructor
		public CellsControlEx(RowControl rowControl, Func<RowData, IList<GridColumnData>> getCellDataFunc, 
			Func<BandsLayoutBase, IList<BandBase>> getBandsFunc) : 
			base(rowControl, getCellDataFunc, getBandsFunc)
		{
		}
		#endregion
		#region Methods
		/// <summary>
		/// The editor is cast to CellEditorBase to set RowData, so each new cell editor starts
		/// attached to its row's data.
		/// </summary>
		protected override FrameworkElement CreateChildCore(GridCellData cellData)
		{
			var editor = new LightweightCellEditorEx(this);
			((CellEditorBase)editor).RowData = cellData.RowData;
			return editor;
		}
		#endregion
	}

	public class LightweightCellEditorEx : LightweightCellEditor, IConditionalFormattingClient<LightweightCellEditor>
	{
		#region Constructor
		public LightweightCellEditorEx(CellsControl cellsControl) : 
			base(cellsControl)
		{
		}
		#endregion
		#region Properties

		/// <summary>
		/// Like the row control, each cell editor reports itself as not selected to conditional
		/// formatting.
		/// </summary>
		Boolean IConditionalFormattingClient<LightweightCellEditor>.IsSelected
		{
			get { return false; }
		}
		#endregion
	}
}
