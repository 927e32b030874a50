/*
 * Collects editors and runs one apply action on each of them on request.
 */
namespace DevExpress.Xpf.DataAccess.DataSourceWizard.Native {
	using System;
	using System.Collections.Generic;
	using DevExpress.Utils;

	public class EditorApplier<T> : IEditorApplier<T> {
		readonly Action<T> applyEditor;
		readonly ICollection<T> editors;
		public EditorApplier(Action<T> applyEditor) {
			Guard.ArgumentNotNull(applyEditor, "applyEditor");
			this.applyEditor = applyEditor;
			this.editors = new System.Collections.ObjectModel.Collection<T>();
		}
		void IEditorApplier<T>.Apply() {
			foreach(var editor in editors) {
				this.applyEditor(editor);
			}
		}
		/// <summary>
		/// An editor that is already in the list is ignored, so each editor is applied once per
		/// Apply call even if it is connected again.
		/// </summary>
		void IEditorApplier<T>.Connect(T editor) {
			if(this.editors.Contains(editor)) return;
			editors.Add(editor);
		}
		/// <summary>
		/// Only forgets the editors; the action is not called.
		/// </summary>
		void IEditorApplier<T>.Destroy() {
			this.editors.Clear();
		}
	}
}
