/*
 * Extends the color editor so each color the user applies is published in LastAppliedColor, along
 * with the name of the palette it came from in EditColorPaletteName. Gallery clicks and custom
 * colors both update this pair. The palette name is set first, so a listener reacting to the
 * color, such as DiagramColorEditBehavior, already reads the matching palette.
 */
using System.Windows;
using System.Windows.Media;
using DevExpress.Diagram.Core;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Helpers;
using DevExpress.Xpf.Editors.Internal;

namespace DevExpress.Xpf.Diagram.Native {
    public class ExtendedColorEdit : ColorEdit {
        public static readonly DependencyProperty EditColorPaletteNameProperty =
            DependencyProperty.Register("EditColorPaletteName", typeof(string), typeof(ExtendedColorEdit), new PropertyMetadata(null));
        public static readonly DependencyProperty LastAppliedColorProperty =
            DependencyProperty.Register("LastAppliedColor", typeof(Color?), typeof(ExtendedColorEdit), new PropertyMetadata(null));
        public static readonly DependencyProperty DiagramProperty =
            DependencyProperty.Register("Diagram", typeof(DiagramControl), typeof(ExtendedColorEdit), new PropertyMetadata(null));
        public string EditColorPaletteName {
            get { return (string)GetValue(EditColorPaletteNameProperty); }
            set { SetValue(EditColorPaletteNameProperty, value); }
        }
        public Color? LastAppliedColor {
            get { return (Color?)GetValue(LastAppliedColorProperty); }
            set { SetValue(LastAppliedColorProperty, value); }
        }
        public DiagramControl Diagram {
            get { return (DiagramControl)GetValue(DiagramProperty); }
            set { SetValue(DiagramProperty, value); }
        }
        protected override void SubscribeElementsEvents() {
            // The gallery handler is hooked and unhooked together with the base class's element
            // events.
            Gallery.Do(x => x.ItemClick += new GalleryItemEventHandler(OnGalleryItemClick));
            base.SubscribeElementsEvents();
        }
        protected override void UnsubscribeElementsEvents() {
            // A newly created delegate can be removed here because delegates to the same method on
            // the same instance compare equal.
            Gallery.Do(x => x.ItemClick -= new GalleryItemEventHandler(OnGalleryItemClick));
            base.UnsubscribeElementsEvents();
        }
        void OnGalleryItemClick(object sender, GalleryItemEventArgs e) {
            var item = (ColorGalleryItem)e.Item;
            // The group caption names the gallery palette, and DiagramColorEditBehavior compares
            // it with the localized theme colors caption.
            EditColorPaletteName = item.Group.Caption.ToString();
            LastAppliedColor = item.Color;
        }
        protected override void ApplyCustomColor(Color color) {
            base.ApplyCustomColor(color);
            // Custom colors are labeled with the recent colors caption, so the behavior treats
            // them as fixed colors rather than theme colors.
            EditColorPaletteName = EditorLocalizer.GetString(EditorStringId.ColorEdit_RecentColorsCaption);
            LastAppliedColor = color;
        }
    }
}
