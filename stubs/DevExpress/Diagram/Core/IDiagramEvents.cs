// Stand-in for the DevExpress interface DevExpress.Diagram.Core.IDiagramEvents.
using System;
using System.ComponentModel;

namespace DevExpress.Diagram.Core {
	public interface IDiagramEvents {
		Subscription SubscribeCustomLoadImage(Action<IDiagramCustomLoadImageEventArgs> handler);
		Subscription SubscribeDocumentLoaded(Action<IDiagramDocumentLoadedEventArgs> handler);
		Subscription SubscribeShowingEditor(Action<IDiagramShowingEditorEventArgs> handler);
		Subscription SubscribeItemsChanged(Action<IDiagramItemsChangedEventArgs> handler);
		Subscription SubscribeAddingNewItem(Action<IDiagramAddingNewItemEventArgs> handler);
		Subscription SubscribeBeforeAddItems(Action<IDiagramBeforeAddItemsEventArgs> handler);
		Subscription SubscribeItemsDeletingInternal(Action<IDiagramItemsDeletingInternalEventArgs> handler);
		Subscription SubscribeCustomItemAdorners(Action<IDiagramCustomItemAdornersEventArgs> handler);
		Subscription SubscribeCustomMouseMoveFeedback(Action<IDiagramCustomMouseMoveFeedbackEventArgs> handler);
		Subscription SubscribeContainerShowHeaderChanged(Action<IDiagramContainerShowHeaderChangedEventArgs> handler);
		Subscription SubscribeHasChangesChangedInternal(Action<IDiagramHasChangesChangedInternalEventArgs> handler);
		Subscription SubscribeCustomGetCollapseButtonState(Action<IDiagramCustomGetCollapseButtonStateEventArgs> handler);
		Subscription SubscribeSubordinatesHiding(Action<IDiagramSubordinatesHidingEventArgs> handler);
		Subscription SubscribeSubordinatesHiddenInternal(Action<IDiagramSubordinatesHiddenInternalEventArgs> handler);
		Subscription SubscribeSubordinatesShowingInternal(Action<IDiagramSubordinatesShowingInternalEventArgs> handler);
		Subscription SubscribeSubordinatesShownInternal(Action<IDiagramSubordinatesShownInternalEventArgs> handler);
		Subscription SubscribeQueryConnectionPointsInternal(Action<IDiagramQueryConnectionPointsInternalEventArgs> handler);
		Subscription SubscribeConnectionChangingInternal(Action<IDiagramConnectionChangingInternalEventArgs> handler);
		Subscription SubscribeConnectionChangedInternal(Action<IDiagramConnectionChangedInternalEventArgs> handler);
		Subscription SubscribeCloneItems(Action<IDiagramCloneItemsEventArgs> handler);
		Subscription SubscribeCustomGetSerializableItemProperties(Action<IDiagramCustomGetSerializableItemPropertiesEventArgs> handler);
		Subscription SubscribeCustomGetEditableItemPropertiesCacheKey(Action<IDiagramCustomGetEditableItemPropertiesCacheKeyEventArgs> handler);
		Subscription SubscribeCustomGetEditableItemProperties(Action<IDiagramCustomGetEditableItemPropertiesEventArgs> handler);
	}

	public interface IDiagramCustomLoadImageEventArgs {
	}

	public interface IDiagramDocumentLoadedEventArgs {
	}

	public interface IDiagramShowingEditorEventArgs {
	}

	public interface IDiagramItemsChangedEventArgs {
	}

	public interface IDiagramAddingNewItemEventArgs {
	}

	public interface IDiagramBeforeAddItemsEventArgs {
	}

	public interface IDiagramItemsDeletingInternalEventArgs {
	}

	public interface IDiagramCustomItemAdornersEventArgs {
	}

	public interface IDiagramCustomMouseMoveFeedbackEventArgs {
	}

	public interface IDiagramContainerShowHeaderChangedEventArgs {
	}

	public interface IDiagramHasChangesChangedInternalEventArgs {
	}

	public interface IDiagramCustomGetCollapseButtonStateEventArgs {
	}

	public interface IDiagramSubordinatesHidingEventArgs {
	}

	public interface IDiagramSubordinatesHiddenInternalEventArgs {
	}

	public interface IDiagramSubordinatesShowingInternalEventArgs {
	}

	public interface IDiagramSubordinatesShownInternalEventArgs {
	}

	public interface IDiagramQueryConnectionPointsInternalEventArgs {
	}

	public interface IDiagramConnectionChangingInternalEventArgs {
	}

	public interface IDiagramConnectionChangedInternalEventArgs {
	}

	public interface IDiagramCloneItemsEventArgs {
	}

	public interface IDiagramCustomGetSerializableItemPropertiesEventArgs {
		Type ItemType { get; }
		PropertyDescriptorCollection Properties { get; }
		SerializationKind SerializationKind { get; }
	}

	public interface IDiagramCustomGetEditableItemPropertiesCacheKeyEventArgs {
	}

	public interface IDiagramCustomGetEditableItemPropertiesEventArgs {
		IDiagramItem Item { get; }
		PropertyDescriptorCollection Properties { get; }
	}

	public interface IDiagramCustomGetItemPropertiesEventArgs {
		Type ItemType { get; }
	}
}
