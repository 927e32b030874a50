/*
 * A master-detail editor control that only registers its own default style key, so it takes its
 * look from its own theme style and its behavior from the base.
 */
using DevExpress.Mvvm.UI.Native;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class LegacyMasterDetailEditorView : MasterDetailEditorViewBase {
        static LegacyMasterDetailEditorView() {
            DependencyPropertyRegistrator<LegacyMasterDetailEditorView>.New()
                .OverrideDefaultStyleKey();
        }

        public LegacyMasterDetailEditorView() { }
    }
}
