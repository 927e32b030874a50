/*
 * Exposes the keyboard shortcut of each diagram command as a bindable KeyGesture property and
 * raises change notifications when a shortcut changes. Every getter asks the diagram's command set
 * for the hotkey of one command, plus a fixed parameter for commands that take one, and turns it
 * into a gesture with a readable display string. When told that a command's shortcut changed, the
 * class maps the command and parameter to a property name and raises PropertyChanged for it. If no
 * parameter is given, it raises for every parameter registered for that command in a lookup table
 * built in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native.Generation;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.Diagram {
	/// <summary>
	/// Holds no cached gestures: each getter builds a new KeyGesture, so a change notification
	/// makes a binding read the hotkey currently stored in the diagram's commands.
	/// </summary>
	public sealed class DiagramShortcuts : BindableBase {
		/// <summary>
		/// Source of the hotkeys; every getter reads them through diagram.Commands, so the control
		/// has to be fully set up before any property is read.
		/// </summary>
		readonly DiagramControl diagram;
		/// <summary>
		/// Maps each parameterized command to the parameter values that have their own property
		/// below; it is used only to fan out a parameterless change notification to all of those
		/// properties.
		/// </summary>
		readonly Dictionary<DiagramCommandBase, IEnumerable<object>> commandsParameters = new Dictionary<DiagramCommandBase, IEnumerable<object>>();
		/// <summary>
		/// Internal, so instances come only from inside the library, tied to one DiagramControl.
		/// </summary>
		internal DiagramShortcuts(DiagramControl diagram) {
			this.diagram = diagram;
			// The table has to be filled here, before any CommandShortcutChanged call, or a
			// parameterless notification would find no parameters to iterate.
			InitializeCommandsParameters();
		}
		/// <summary>
		/// Turns a command and parameter into the name of the property that exposes that shortcut,
		/// then notifies listeners of that property.
		/// </summary>
		void RaiseCommandChanged(DiagramCommandBase command, object parameter) {
			// The command's ToString text and the parameter make up the name; for a binding to
			// refresh, the result has to match a property of this class, such as ExportDiagram_PNG
			// for the export command with PNG.
			string propertyName = DiagramCommandsHelper.GetDiagramHotKeyMember(command.ToString(), parameter);
			RaisePropertyChanged(propertyName);
		}
		/// <summary>
		/// Builds the gesture shown for a command, or returns null when the command has no hotkey,
		/// so a bound element shows no shortcut. The parameter defaults to null for commands that
		/// take none.
		/// </summary>
		KeyGesture GetShortcutKeys(DiagramCommandBase command, object parameter = null) {
			// The parameter picks one hotkey out of several a command may have, for example the
			// PNG or GIF variant of the export command.
			DiagramCommandsBase.CommandHotkeys value = diagram.Commands.GetCommandHotkeys(command, parameter);
			if(value == null)
				return null;
			// Key and modifiers come straight from the stored hotkey; the display string is filled
			// in only in the special case below.
			KeyGesture gesture = new KeyGesture(value.Key, value.ModifierKeys);
			// The default display text uses the Key enum name for punctuation keys, so Ctrl with
			// the period key reads as text containing "OemPeriod" rather than a dot.
			string screenGestureString = gesture.GetDisplayStringForCulture(System.Globalization.CultureInfo.CurrentCulture);
			// Only the period and comma names are rewritten: "Ctrl+OemPeriod" becomes "Ctrl+." and
			// "Ctrl+OemComma" becomes "Ctrl+,", and the gesture is rebuilt with that text while
			// key and modifiers stay the same. Other Oem key names are left as they are.
			if(screenGestureString.Contains("OemPeriod") || screenGestureString.Contains("OemComma"))
				gesture = new KeyGesture(gesture.Key, gesture.Modifiers, screenGestureString.Replace("OemPeriod", ".").Replace("OemComma", ","));
			// Either the original gesture or the rebuilt one with the friendlier display string.
			return gesture;
		}
		/// <summary>
		/// Entry point for hotkey updates. A null parameter on a command that takes a parameter
		/// means every variant of it may have changed, so each registered variant is refreshed;
		/// otherwise only the one named property is raised.
		/// </summary>
		internal void CommandShortcutChanged(DiagramCommandBase command, object parameter) {
			// Commands without a parameter type, such as Undo, go to the else branch even with a
			// null parameter, which yields the single property for that command.
			if(parameter == null && command.CommandParameterType != null)
				commandsParameters.GetValueOrDefault(command).ForEach(x => RaiseCommandChanged(command, x));
			else
				RaiseCommandChanged(command, parameter);
		}
		/// <summary>
		/// Properties in this form pass no parameter, so they read the command's parameterless
		/// hotkey; the property name is what the notification from RaiseCommandChanged has to
		/// match.
		/// </summary>
		public KeyGesture SaveFile { get { return GetShortcutKeys(DiagramCommandsBase.SaveFileCommand); } }
		public KeyGesture Undo { get { return GetShortcutKeys(DiagramCommandsBase.UndoCommand); } }
		public KeyGesture Redo { get { return GetShortcutKeys(DiagramCommandsBase.RedoCommand); } }
		public KeyGesture NewFile { get { return GetShortcutKeys(DiagramCommandsBase.NewFileCommand); } }
		public KeyGesture OpenFile { get { return GetShortcutKeys(DiagramCommandsBase.OpenFileCommand); } }
		public KeyGesture SaveFileAs { get { return GetShortcutKeys(DiagramCommandsBase.SaveFileAsCommand); } }
		public KeyGesture ShowPrintPreview { get { return GetShortcutKeys(DiagramCommandsBase.ShowPrintPreviewCommand); } }
		public KeyGesture Print { get { return GetShortcutKeys(DiagramCommandsBase.PrintCommand); } }
		public KeyGesture QuickPrint { get { return GetShortcutKeys(DiagramCommandsBase.QuickPrintCommand); } }
		/// <summary>
		/// The four export properties differ only in the format passed; the same four formats are
		/// registered for this command in the table below so a parameterless change refreshes all
		/// of them.
		/// </summary>
		public KeyGesture ExportDiagram_PNG { get { return GetShortcutKeys(DiagramCommandsBase.ExportDiagramCommand, DiagramExportFormat.PNG); } }
		public KeyGesture ExportDiagram_JPEG { get { return GetShortcutKeys(DiagramCommandsBase.ExportDiagramCommand, DiagramExportFormat.JPEG); } }
		public KeyGesture ExportDiagram_BMP { get { return GetShortcutKeys(DiagramCommandsBase.ExportDiagramCommand, DiagramExportFormat.BMP); } }
		public KeyGesture ExportDiagram_GIF { get { return GetShortcutKeys(DiagramCommandsBase.ExportDiagramCommand, DiagramExportFormat.GIF); } }
		public KeyGesture Paste { get { return GetShortcutKeys(DiagramCommandsBase.PasteCommand); } }
		public KeyGesture Cut { get { return GetShortcutKeys(DiagramCommandsBase.CutCommand); } }
		public KeyGesture Copy { get { return GetShortcutKeys(DiagramCommandsBase.CopyCommand); } }
		public KeyGesture IncreaseFontSize { get { return GetShortcutKeys(DiagramCommandsBase.IncreaseFontSizeCommand); } }
		public KeyGesture DecreaseFontSize { get { return GetShortcutKeys(DiagramCommandsBase.DecreaseFontSizeCommand); } }
		public KeyGesture ToggleFontBold { get { return GetShortcutKeys(DiagramCommandsBase.ToggleFontBoldCommand); } }
		public KeyGesture ToggleFontItalic { get { return GetShortcutKeys(DiagramCommandsBase.ToggleFontItalicCommand); } }
		public KeyGesture ToggleFontUnderline { get { return GetShortcutKeys(DiagramCommandsBase.ToggleFontUnderlineCommand); } }
		public KeyGesture ToggleFontStrikethrough { get { return GetShortcutKeys(DiagramCommandsBase.ToggleFontStrikethroughCommand); } }
		/// <summary>
		/// Vertical and horizontal alignment each get one property per enum value listed here; a
		/// new value needs both a property and an entry in the table to be shown and refreshed.
		/// </summary>
		public KeyGesture SetVerticalAlignment_Top { get { return GetShortcutKeys(DiagramCommandsBase.SetVerticalAlignmentCommand, VerticalAlignmentKind.Top); } }
		public KeyGesture SetVerticalAlignment_Center { get { return GetShortcutKeys(DiagramCommandsBase.SetVerticalAlignmentCommand, VerticalAlignmentKind.Center); } }
		public KeyGesture SetVerticalAlignment_Bottom { get { return GetShortcutKeys(DiagramCommandsBase.SetVerticalAlignmentCommand, VerticalAlignmentKind.Bottom); } }
		public KeyGesture SetHorizontalAlignment_Left { get { return GetShortcutKeys(DiagramCommandsBase.SetHorizontalAlignmentCommand, TextAlignmentKind.Left); } }
		public KeyGesture SetHorizontalAlignment_Center { get { return GetShortcutKeys(DiagramCommandsBase.SetHorizontalAlignmentCommand, TextAlignmentKind.Center); } }
		public KeyGesture SetHorizontalAlignment_Right { get { return GetShortcutKeys(DiagramCommandsBase.SetHorizontalAlignmentCommand, TextAlignmentKind.Right); } }
		public KeyGesture SetHorizontalAlignment_Justify { get { return GetShortcutKeys(DiagramCommandsBase.SetHorizontalAlignmentCommand, TextAlignmentKind.Justify); } }
		public KeyGesture SelectPointerTool { get { return GetShortcutKeys(DiagramCommandsBase.SelectPointerToolCommand); } }
		public KeyGesture SelectConnectorTool { get { return GetShortcutKeys(DiagramCommandsBase.SelectConnectorToolCommand); } }
		public KeyGesture SelectRectangleTool { get { return GetShortcutKeys(DiagramCommandsBase.SelectRectangleToolCommand); } }
		public KeyGesture SelectEllipseTool { get { return GetShortcutKeys(DiagramCommandsBase.SelectEllipseToolCommand); } }
		public KeyGesture SelectRightTriangleTool { get { return GetShortcutKeys(DiagramCommandsBase.SelectRightTriangleToolCommand); } }
		public KeyGesture SelectHexagonTool { get { return GetShortcutKeys(DiagramCommandsBase.SelectHexagonToolCommand); } }
		public KeyGesture SelectPanTool { get { return GetShortcutKeys(DiagramCommandsBase.SelectPanToolCommand); } }
		public KeyGesture BringToFront { get { return GetShortcutKeys(DiagramCommandsBase.BringToFrontCommand); } }
		public KeyGesture BringForward { get { return GetShortcutKeys(DiagramCommandsBase.BringForwardCommand); } }
		public KeyGesture SendToBack { get { return GetShortcutKeys(DiagramCommandsBase.SendToBackCommand); } }
		public KeyGesture SendBackward { get { return GetShortcutKeys(DiagramCommandsBase.SendBackwardCommand); } }
		public KeyGesture InsertImage { get { return GetShortcutKeys(DiagramCommandsBase.InsertImageCommand); } }
		public KeyGesture FitToDrawing { get { return GetShortcutKeys(DiagramCommandsBase.FitToDrawingCommand); } }
		/// <summary>
		/// Only the PageSize tab of page setup has a shortcut property, and the table registers
		/// just that one value.
		/// </summary>
		public KeyGesture SetPageParameters_PageSize { get { return GetShortcutKeys(DiagramCommandsBase.SetPageParametersCommand, PageSetupTabs.PageSize); } }
		/// <summary>
		/// Tree and Sugiyama layouts use the same four Direction values, each registered under its
		/// own command in the table.
		/// </summary>
		public KeyGesture TreeLayout_Down { get { return GetShortcutKeys(DiagramCommandsBase.TreeLayoutCommand, Direction.Down); } }
		public KeyGesture TreeLayout_Up { get { return GetShortcutKeys(DiagramCommandsBase.TreeLayoutCommand, Direction.Up); } }
		public KeyGesture TreeLayout_Right { get { return GetShortcutKeys(DiagramCommandsBase.TreeLayoutCommand, Direction.Right); } }
		public KeyGesture TreeLayout_Left { get { return GetShortcutKeys(DiagramCommandsBase.TreeLayoutCommand, Direction.Left); } }
		public KeyGesture TipOverTreeLayout_LeftToRight { get { return GetShortcutKeys(DiagramCommandsBase.TipOverTreeLayoutCommand, DevExpress.Diagram.Core.Layout.TipOverDirection.LeftToRight); } }
		public KeyGesture TipOverTreeLayout_RightToLeft { get { return GetShortcutKeys(DiagramCommandsBase.TipOverTreeLayoutCommand, DevExpress.Diagram.Core.Layout.TipOverDirection.RightToLeft); } }
        public KeyGesture MindMapTreeLayout_Horizontal { get { return GetShortcutKeys(DiagramCommandsBase.MindMapTreeLayoutCommand, OrientationKind.Horizontal); } }
        public KeyGesture MindMapTreeLayout_Vertical { get { return GetShortcutKeys(DiagramCommandsBase.MindMapTreeLayoutCommand, OrientationKind.Vertical); } }
        public KeyGesture SugiyamaLayout_Down { get { return GetShortcutKeys(DiagramCommandsBase.SugiyamaLayoutCommand, Direction.Down); } }
		public KeyGesture SugiyamaLayout_Up { get { return GetShortcutKeys(DiagramCommandsBase.SugiyamaLayoutCommand, Direction.Up); } }
		public KeyGesture SugiyamaLayout_Right { get { return GetShortcutKeys(DiagramCommandsBase.SugiyamaLayoutCommand, Direction.Right); } }
		public KeyGesture SugiyamaLayout_Left { get { return GetShortcutKeys(DiagramCommandsBase.SugiyamaLayoutCommand, Direction.Left); } }
		/// <summary>
		/// Takes no parameter, so it has no entry in the parameter table.
		/// </summary>
		public KeyGesture CircularLayout { get { return GetShortcutKeys(DiagramCommandsBase.CircularLayoutCommand); } }
		public KeyGesture ChangeConnectorType_RightAngle { get { return GetShortcutKeys(DiagramCommandsBase.ChangeConnectorTypeCommand, ConnectorType.RightAngle); } }
		public KeyGesture ChangeConnectorType_Curved { get { return GetShortcutKeys(DiagramCommandsBase.ChangeConnectorTypeCommand, ConnectorType.Curved); } }
		public KeyGesture ChangeConnectorType_Straight { get { return GetShortcutKeys(DiagramCommandsBase.ChangeConnectorTypeCommand, ConnectorType.Straight); } }
		public KeyGesture TreeLayoutForSubordinates_TopToBottom { get { return GetShortcutKeys(DiagramCommandsBase.TreeLayoutForSubordinatesCommand, DevExpress.Diagram.Core.Layout.LayoutDirection.TopToBottom); } }
		public KeyGesture TreeLayoutForSubordinates_BottomToTop { get { return GetShortcutKeys(DiagramCommandsBase.TreeLayoutForSubordinatesCommand, DevExpress.Diagram.Core.Layout.LayoutDirection.BottomToTop); } }
		public KeyGesture TreeLayoutForSubordinates_LeftToRight { get { return GetShortcutKeys(DiagramCommandsBase.TreeLayoutForSubordinatesCommand, DevExpress.Diagram.Core.Layout.LayoutDirection.LeftToRight); } }
		public KeyGesture TreeLayoutForSubordinates_RightToLeft { get { return GetShortcutKeys(DiagramCommandsBase.TreeLayoutForSubordinatesCommand, DevExpress.Diagram.Core.Layout.LayoutDirection.RightToLeft); } }
		public KeyGesture TipOverTreeLayoutForSubordinates_LeftToRight { get { return GetShortcutKeys(DiagramCommandsBase.TipOverTreeLayoutForSubordinatesCommand, DevExpress.Diagram.Core.Layout.TipOverDirection.LeftToRight); } }
		public KeyGesture TipOverTreeLayoutForSubordinates_RightToLeft { get { return GetShortcutKeys(DiagramCommandsBase.TipOverTreeLayoutForSubordinatesCommand, DevExpress.Diagram.Core.Layout.TipOverDirection.RightToLeft); } }
		public KeyGesture MindMapTreeLayoutForSubordinates_Horizontal { get { return GetShortcutKeys(DiagramCommandsBase.MindMapTreeLayoutForSubordinatesCommand, OrientationKind.Horizontal); } }
        public KeyGesture MindMapTreeLayoutForSubordinates_Vertical { get { return GetShortcutKeys(DiagramCommandsBase.MindMapTreeLayoutForSubordinatesCommand, OrientationKind.Vertical); } }
        public KeyGesture FitToPage { get { return GetShortcutKeys(DiagramCommandsBase.FitToPageCommand); } }
		public KeyGesture FitToWidth { get { return GetShortcutKeys(DiagramCommandsBase.FitToWidthCommand); } }
		/// <summary>
		/// The sign of the angle is what tells the two rotations apart: -90.0 is exposed as Right90
		/// and 90.0 as Left90. The table lists the same two doubles, so notifications reach these
		/// two properties.
		/// </summary>
		public KeyGesture Rotate_Right90 { get { return GetShortcutKeys(DiagramCommandsBase.RotateCommand, -90.0); } }
		public KeyGesture Rotate_Left90 { get { return GetShortcutKeys(DiagramCommandsBase.RotateCommand, 90.0); } }
		/// <summary>
		/// Flip and stretch-mode properties follow the same pattern: one property per enum value,
		/// mirrored in the table.
		/// </summary>
		public KeyGesture FlipImage_Vertical { get { return GetShortcutKeys(DiagramCommandsBase.FlipImageCommand, ImageFlipMode.Vertical); } }
		public KeyGesture FlipImage_Horizontal { get { return GetShortcutKeys(DiagramCommandsBase.FlipImageCommand, ImageFlipMode.Horizontal); } }
		public KeyGesture SetSelectedImagesStretchMode_Stretch { get { return GetShortcutKeys(DiagramCommandsBase.SetSelectedImagesStretchModeCommand, StretchMode.Stretch); } }
		public KeyGesture SetSelectedImagesStretchMode_Uniform { get { return GetShortcutKeys(DiagramCommandsBase.SetSelectedImagesStretchModeCommand, StretchMode.Uniform); } }
		public KeyGesture SetSelectedImagesStretchMode_UniformToFill { get { return GetShortcutKeys(DiagramCommandsBase.SetSelectedImagesStretchModeCommand, StretchMode.UniformToFill); } }
		public KeyGesture ResetSelectedImages { get { return GetShortcutKeys(DiagramCommandsBase.ResetSelectedImagesCommand); } }
		public KeyGesture LoadImage { get { return GetShortcutKeys(DiagramCommandsBase.LoadImageCommand); } }
		/// <summary>
		/// The last parameterless property; properties like this need no table entry.
		/// </summary>
		public KeyGesture ShowContainerHeader { get { return GetShortcutKeys(DiagramCommandsBase.ShowContainerHeaderCommand); } }
		/// <summary>
		/// Lists, per parameterized command, exactly the parameter values used by the properties
		/// above. Dictionary.Add throws on a repeated command, so each command appears once.
		/// </summary>
		void InitializeCommandsParameters() {
			// Order matches the property order but has no effect beyond the order in which
			// notifications are raised.
			commandsParameters.Add(DiagramCommandsBase.ExportDiagramCommand, new object[] { DiagramExportFormat.PNG, DiagramExportFormat.JPEG, DiagramExportFormat.BMP, DiagramExportFormat.GIF });
			commandsParameters.Add(DiagramCommandsBase.SetVerticalAlignmentCommand, new object[] { VerticalAlignmentKind.Top, VerticalAlignmentKind.Center, VerticalAlignmentKind.Bottom });
			commandsParameters.Add(DiagramCommandsBase.SetHorizontalAlignmentCommand, new object[] { TextAlignmentKind.Left, TextAlignmentKind.Center, TextAlignmentKind.Right, TextAlignmentKind.Justify });
			// A one-element array, so a parameterless change of this command raises a single
			// notification.
			commandsParameters.Add(DiagramCommandsBase.SetPageParametersCommand, new object[] { PageSetupTabs.PageSize });
			commandsParameters.Add(DiagramCommandsBase.TreeLayoutCommand, new object[] { Direction.Down, Direction.Up, Direction.Right, Direction.Left });
			commandsParameters.Add(DiagramCommandsBase.TipOverTreeLayoutCommand, new object[] { DevExpress.Diagram.Core.Layout.TipOverDirection.LeftToRight, DevExpress.Diagram.Core.Layout.TipOverDirection.RightToLeft });
            commandsParameters.Add(DiagramCommandsBase.MindMapTreeLayoutCommand, new object[] { OrientationKind.Horizontal, OrientationKind.Vertical });
            commandsParameters.Add(DiagramCommandsBase.SugiyamaLayoutCommand, new object[] { Direction.Down, Direction.Up, Direction.Right, Direction.Left });
			commandsParameters.Add(DiagramCommandsBase.ChangeConnectorTypeCommand, new object[] { ConnectorType.RightAngle, ConnectorType.Curved, ConnectorType.Straight });
			commandsParameters.Add(DiagramCommandsBase.TreeLayoutForSubordinatesCommand, new object[] { DevExpress.Diagram.Core.Layout.LayoutDirection.TopToBottom, DevExpress.Diagram.Core.Layout.LayoutDirection.BottomToTop, DevExpress.Diagram.Core.Layout.LayoutDirection.LeftToRight, DevExpress.Diagram.Core.Layout.LayoutDirection.RightToLeft });
			commandsParameters.Add(DiagramCommandsBase.TipOverTreeLayoutForSubordinatesCommand, new object[] { DevExpress.Diagram.Core.Layout.TipOverDirection.LeftToRight, DevExpress.Diagram.Core.Layout.TipOverDirection.RightToLeft });
            commandsParameters.Add(DiagramCommandsBase.MindMapTreeLayoutForSubordinatesCommand, new object[] { OrientationKind.Horizontal, OrientationKind.Vertical });
			// Boxed doubles, matching the literal values used by the Rotate_Right90 and
			// Rotate_Left90 getters.
			commandsParameters.Add(DiagramCommandsBase.RotateCommand, new object[] { -90.0, 90.0 });
			commandsParameters.Add(DiagramCommandsBase.FlipImageCommand, new object[] { ImageFlipMode.Vertical, ImageFlipMode.Horizontal });
			// Three stretch modes, matching the three SetSelectedImagesStretchMode properties.
			commandsParameters.Add(DiagramCommandsBase.SetSelectedImagesStretchModeCommand, new object[] { StretchMode.Stretch, StretchMode.Uniform, StretchMode.UniformToFill });
		}
	}
}
