// Stand-in for the DevExpress class DevExpress.Diagram.Core.DiagramCommandsBase.
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace DevExpress.Diagram.Core {
	public class DiagramCommandsBase {
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase DeleteCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("Delete", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase BringForwardCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("BringForward", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase BringToFrontCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("BringToFront", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase ChangeConnectorTypeCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("ChangeConnectorType", typeof(ConnectorType));
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase CircularLayoutCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("CircularLayout", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase CopyCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("Copy", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase CutCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("Cut", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase DecreaseFontSizeCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("DecreaseFontSize", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase ExportDiagramCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("ExportDiagram", typeof(DiagramExportFormat));
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase FitToDrawingCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("FitToDrawing", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase FitToPageCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("FitToPage", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase FitToWidthCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("FitToWidth", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase FlipImageCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("FlipImage", typeof(ImageFlipMode));
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase IncreaseFontSizeCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("IncreaseFontSize", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase InsertImageCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("InsertImage", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase LoadImageCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("LoadImage", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase MindMapTreeLayoutCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("MindMapTreeLayout", typeof(OrientationKind));
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase MindMapTreeLayoutForSubordinatesCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("MindMapTreeLayoutForSubordinates", typeof(OrientationKind));
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase NewFileCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("NewFile", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase OpenFileCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("OpenFile", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase PasteCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("Paste", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase PrintCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("Print", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase QuickPrintCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("QuickPrint", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase RedoCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("Redo", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase ResetSelectedImagesCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("ResetSelectedImages", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase RotateCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("Rotate", typeof(double));
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase SaveFileAsCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("SaveFileAs", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase SaveFileCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("SaveFile", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase SelectConnectorToolCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("SelectConnectorTool", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase SelectEllipseToolCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("SelectEllipseTool", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase SelectHexagonToolCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("SelectHexagonTool", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase SelectPanToolCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("SelectPanTool", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase SelectPointerToolCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("SelectPointerTool", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase SelectRectangleToolCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("SelectRectangleTool", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase SelectRightTriangleToolCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("SelectRightTriangleTool", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase SendBackwardCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("SendBackward", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase SendToBackCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("SendToBack", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase SetHorizontalAlignmentCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("SetHorizontalAlignment", typeof(TextAlignmentKind));
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase SetPageParametersCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("SetPageParameters", typeof(PageSetupTabs));
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase SetSelectedImagesStretchModeCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("SetSelectedImagesStretchMode", typeof(StretchMode));
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase SetVerticalAlignmentCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("SetVerticalAlignment", typeof(VerticalAlignmentKind));
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase ShowContainerHeaderCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("ShowContainerHeader", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase ShowPrintPreviewCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("ShowPrintPreview", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase SugiyamaLayoutCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("SugiyamaLayout", typeof(Direction));
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase TipOverTreeLayoutCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("TipOverTreeLayout", typeof(DevExpress.Diagram.Core.Layout.TipOverDirection));
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase TipOverTreeLayoutForSubordinatesCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("TipOverTreeLayoutForSubordinates", typeof(DevExpress.Diagram.Core.Layout.TipOverDirection));
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase ToggleFontBoldCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("ToggleFontBold", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase ToggleFontItalicCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("ToggleFontItalic", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase ToggleFontStrikethroughCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("ToggleFontStrikethrough", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase ToggleFontUnderlineCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("ToggleFontUnderline", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase TreeLayoutCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("TreeLayout", typeof(Direction));
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase TreeLayoutForSubordinatesCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("TreeLayoutForSubordinates", typeof(DevExpress.Diagram.Core.Layout.LayoutDirection));
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase UndoCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("Undo", null);
		public static readonly DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase UseToolCommand = new DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase("UseTool", typeof(DiagramTool));
		readonly Dictionary<DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase, CommandHotkeys> hotkeys = new Dictionary<DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase, CommandHotkeys> {
			{ SaveFileCommand, new CommandHotkeys(Key.S, ModifierKeys.Control) },
			{ UndoCommand, new CommandHotkeys(Key.Z, ModifierKeys.Control) },
			{ RedoCommand, new CommandHotkeys(Key.Y, ModifierKeys.Control) },
			{ CopyCommand, new CommandHotkeys(Key.C, ModifierKeys.Control) },
			{ CutCommand, new CommandHotkeys(Key.X, ModifierKeys.Control) },
			{ PasteCommand, new CommandHotkeys(Key.V, ModifierKeys.Control) },
			{ NewFileCommand, new CommandHotkeys(Key.N, ModifierKeys.Control) },
			{ OpenFileCommand, new CommandHotkeys(Key.O, ModifierKeys.Control) },
			{ PrintCommand, new CommandHotkeys(Key.P, ModifierKeys.Control) },
			{ ToggleFontBoldCommand, new CommandHotkeys(Key.B, ModifierKeys.Control) },
			{ ToggleFontItalicCommand, new CommandHotkeys(Key.I, ModifierKeys.Control) },
			{ ToggleFontUnderlineCommand, new CommandHotkeys(Key.U, ModifierKeys.Control) },
		};
		public CommandHotkeys GetCommandHotkeys(DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase command, object parameter) {
			CommandHotkeys result;
			return hotkeys.TryGetValue(command, out result) ? result : null;
		}
		readonly Dictionary<DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase, Tuple<Action, Func<bool>>> handlers = new Dictionary<DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase, Tuple<Action, Func<bool>>>();
		public void RegisterHandlers(Action<HandlerRegistrator> registerHandlers, bool updateCommands) {
			registerHandlers(new HandlerRegistrator(this));
		}
		public bool CanExecute(DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase command) {
			Tuple<Action, Func<bool>> handler;
			return handlers.TryGetValue(command, out handler) && (handler.Item2 == null || handler.Item2());
		}
		public void Execute(DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase command) {
			if(CanExecute(command))
				handlers[command].Item1();
		}
		public class HandlerRegistrator {
			readonly DiagramCommandsBase commands;
			public HandlerRegistrator(DiagramCommandsBase commands) {
				this.commands = commands;
			}
			public void RegisterHandler(DevExpress.Diagram.Core.Native.Generation.DiagramCommandBase command, Action execute, Func<bool> canExecute) {
				commands.handlers[command] = Tuple.Create(execute, canExecute);
			}
		}
		public class CommandHotkeys {
			public CommandHotkeys(Key key, ModifierKeys modifierKeys) {
				Key = key;
				ModifierKeys = modifierKeys;
			}
			public Key Key { get; private set; }
			public ModifierKeys ModifierKeys { get; private set; }
		}
	}
}
