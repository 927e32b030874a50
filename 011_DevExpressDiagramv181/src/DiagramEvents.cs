/*
 * Adapts the diagram control's typed events to the core IDiagramEvents interface, so core code can
 * subscribe with plain Actions that take interface-typed arguments. Every Subscribe method follows
 * one pattern. It wraps the handler in an EventHandler that drops the sender, attaches it to the
 * matching event on the one DiagramControl held since construction, and returns a Subscription
 * whose action detaches that same wrapper. Beyond the control reference no state is kept, so the
 * caller owns each Subscription and must use it to detach; nothing here tracks or clears handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Xpf.Diagram;
using DevExpress.Xpf.Diagram.Native;

namespace DevExpress.Xpf.Diagram {
	class DiagramEvents : IDiagramEvents {
		/// <summary>
		/// The only state. Each subscribe call dereferences it, so a null control would throw on
		/// the first subscription, not at construction.
		/// </summary>
		readonly DiagramControl diagram;
		public DiagramEvents(DiagramControl diagram) {
			this.diagram = diagram;
		}
		/// <summary>
		/// The wrapper is kept in a local so that the removal lambda captures the same delegate
		/// instance. Building a new lambda inside the -= would create a delegate that does not
		/// compare equal, and the handler would stay attached.
		/// </summary>
		Subscription IDiagramEvents.SubscribeCustomLoadImage(Action<IDiagramCustomLoadImageEventArgs> handler) {
			// The sender is discarded, and e is passed as the interface type, which compiles only
			// because the concrete args class implements that interface. A null handler is not
			// rejected here and would throw only when the event is raised.
			var actualHandler = new EventHandler<DiagramCustomLoadImageEventArgs>((o, e) => handler(e));
			diagram.CustomLoadImage += actualHandler;
			return new Subscription(() => diagram.CustomLoadImage -= actualHandler);
		}
		/// <summary>
		/// Calling this twice with the same Action attaches two separate wrappers. The handler then
		/// runs twice per raise, and each returned Subscription removes only its own wrapper.
		/// </summary>
		Subscription IDiagramEvents.SubscribeDocumentLoaded(Action<IDiagramDocumentLoadedEventArgs> handler) {
            var actualHandler = new EventHandler<DiagramDocumentLoadedEventArgs>((o, e) => handler(e));
			diagram.DocumentLoaded += actualHandler;
			return new Subscription(() => diagram.DocumentLoaded -= actualHandler);
		}
		Subscription IDiagramEvents.SubscribeShowingEditor(Action<IDiagramShowingEditorEventArgs> handler) {
            var actualHandler = new EventHandler<DiagramShowingEditorEventArgs>((o, e) => handler(e));
			diagram.ShowingEditor += actualHandler;
			return new Subscription(() => diagram.ShowingEditor -= actualHandler);
		}
		/// <summary>
		/// Each Subscribe method stays paired with exactly one event. Adding a new event to
		/// IDiagramEvents means repeating this three-step pattern with the matching args type.
		/// </summary>
		Subscription IDiagramEvents.SubscribeItemsChanged(Action<IDiagramItemsChangedEventArgs> handler) {
            var actualHandler = new EventHandler<DiagramItemsChangedEventArgs>((o, e) => handler(e));
			diagram.ItemsChanged += actualHandler;
			return new Subscription(() => diagram.ItemsChanged -= actualHandler);
		}
		Subscription IDiagramEvents.SubscribeAddingNewItem(Action<IDiagramAddingNewItemEventArgs> handler) {
            var actualHandler = new EventHandler<DiagramAddingNewItemEventArgs>((o, e) => handler(e));
			diagram.AddingNewItem += actualHandler;
			return new Subscription(() => diagram.AddingNewItem -= actualHandler);
		}
        /// <summary>
        /// Same wrapping as above; the changed indentation here does not change the behaviour.
        /// </summary>
        Subscription IDiagramEvents.SubscribeBeforeAddItems(Action<IDiagramBeforeAddItemsEventArgs> handler) {
            var actualHandler = new EventHandler<DiagramBeforeAddItemsEventArgs>((o, e) => handler(e));
            diagram.BeforeAddItems += actualHandler;
            return new Subscription(() => diagram.BeforeAddItems -= actualHandler);
        }
        /// <summary>
        /// Events with the Internal suffix are wired exactly like public ones, and the adapter
        /// makes no distinction between them.
        /// </summary>
        Subscription IDiagramEvents.SubscribeItemsDeletingInternal(Action<IDiagramItemsDeletingInternalEventArgs> handler) {
            var actualHandler = new EventHandler<DiagramItemsDeletingInternalEventArgs>((o, e) => handler(e));
            diagram.ItemsDeletingInternal += actualHandler;
            return new Subscription(() => diagram.ItemsDeletingInternal -= actualHandler);
        }
		Subscription IDiagramEvents.SubscribeCustomItemAdorners(Action<IDiagramCustomItemAdornersEventArgs> handler) {
            var actualHandler = new EventHandler<DiagramCustomItemAdornersEventArgs>((o, e) => handler(e));
			diagram.CustomItemAdorners += actualHandler;
			return new Subscription(() => diagram.CustomItemAdorners -= actualHandler);
		}
		Subscription IDiagramEvents.SubscribeCustomMouseMoveFeedback(Action<IDiagramCustomMouseMoveFeedbackEventArgs> handler) {
            var actualHandler = new EventHandler<DiagramCustomMouseMoveFeedbackEventArgs>((o, e) => handler(e));
			diagram.CustomMouseMoveFeedback += actualHandler;
			return new Subscription(() => diagram.CustomMouseMoveFeedback -= actualHandler);
		}
		/// <summary>
		/// The args object is forwarded as is, so any change a core handler makes to it is visible
		/// to the code that raised the event.
		/// </summary>
		Subscription IDiagramEvents.SubscribeContainerShowHeaderChanged(Action<IDiagramContainerShowHeaderChangedEventArgs> handler) {
            var actualHandler = new EventHandler<DiagramContainerShowHeaderChangedEventArgs>((o, e) => handler(e));
			diagram.ContainerShowHeaderChanged += actualHandler;
			return new Subscription(() => diagram.ContainerShowHeaderChanged -= actualHandler);
		}
		Subscription IDiagramEvents.SubscribeHasChangesChangedInternal(Action<IDiagramHasChangesChangedInternalEventArgs> handler) {
            var actualHandler = new EventHandler<DiagramHasChangesChangedInternalEventArgs>((o, e) => handler(e));
			diagram.HasChangesChangedInternal += actualHandler;
			return new Subscription(() => diagram.HasChangesChangedInternal -= actualHandler);
		}
		Subscription IDiagramEvents.SubscribeCustomGetCollapseButtonState(Action<IDiagramCustomGetCollapseButtonStateEventArgs> handler) {
            var actualHandler = new EventHandler<DiagramCustomGetCollapseButtonStateEventArgs>((o, e) => handler(e));
			diagram.CustomGetCollapseButtonState += actualHandler;
			return new Subscription(() => diagram.CustomGetCollapseButtonState -= actualHandler);
		}
		/// <summary>
		/// Hiding, hidden, showing and shown are four independent subscriptions, and core code must
		/// subscribe to each one it needs.
		/// </summary>
		Subscription IDiagramEvents.SubscribeSubordinatesHiding(Action<IDiagramSubordinatesHidingEventArgs> handler) {
            var actualHandler = new EventHandler<DiagramSubordinatesHidingEventArgs>((o, e) => handler(e));
			diagram.SubordinatesHiding += actualHandler;
			return new Subscription(() => diagram.SubordinatesHiding -= actualHandler);
		}
		Subscription IDiagramEvents.SubscribeSubordinatesHiddenInternal(Action<IDiagramSubordinatesHiddenInternalEventArgs> handler) {
            var actualHandler = new EventHandler<DiagramSubordinatesHiddenInternalEventArgs>((o, e) => handler(e));
			diagram.SubordinatesHiddenInternal += actualHandler;
			return new Subscription(() => diagram.SubordinatesHiddenInternal -= actualHandler);
		}
		Subscription IDiagramEvents.SubscribeSubordinatesShowingInternal(Action<IDiagramSubordinatesShowingInternalEventArgs> handler) {
            var actualHandler = new EventHandler<DiagramSubordinatesShowingInternalEventArgs>((o, e) => handler(e));
			diagram.SubordinatesShowingInternal += actualHandler;
			return new Subscription(() => diagram.SubordinatesShowingInternal -= actualHandler);
		}
		Subscription IDiagramEvents.SubscribeSubordinatesShownInternal(Action<IDiagramSubordinatesShownInternalEventArgs> handler) {
            var actualHandler = new EventHandler<DiagramSubordinatesShownInternalEventArgs>((o, e) => handler(e));
			diagram.SubordinatesShownInternal += actualHandler;
			return new Subscription(() => diagram.SubordinatesShownInternal -= actualHandler);
		}
		/// <summary>
		/// Like every other method here, it returns a fresh Subscription per call. Disposing or
		/// invoking one leaves the other subscriptions to the same event untouched.
		/// </summary>
		Subscription IDiagramEvents.SubscribeQueryConnectionPointsInternal(Action<IDiagramQueryConnectionPointsInternalEventArgs> handler) {
            var actualHandler = new EventHandler<DiagramQueryConnectionPointsInternalEventArgs>((o, e) => handler(e));
			diagram.QueryConnectionPointsInternal += actualHandler;
			return new Subscription(() => diagram.QueryConnectionPointsInternal -= actualHandler);
		}
		Subscription IDiagramEvents.SubscribeConnectionChangingInternal(Action<IDiagramConnectionChangingInternalEventArgs> handler) {
            var actualHandler = new EventHandler<DiagramConnectionChangingInternalEventArgs>((o, e) => handler(e));
			diagram.ConnectionChangingInternal += actualHandler;
			return new Subscription(() => diagram.ConnectionChangingInternal -= actualHandler);
		}
		Subscription IDiagramEvents.SubscribeConnectionChangedInternal(Action<IDiagramConnectionChangedInternalEventArgs> handler) {
            var actualHandler = new EventHandler<DiagramConnectionChangedInternalEventArgs>((o, e) => handler(e));
			diagram.ConnectionChangedInternal += actualHandler;
			return new Subscription(() => diagram.ConnectionChangedInternal -= actualHandler);
		}
		Subscription IDiagramEvents.SubscribeCloneItems(Action<IDiagramCloneItemsEventArgs> handler) {
            var actualHandler = new EventHandler<DiagramCloneItemsEventArgs>((o, e) => handler(e));
			diagram.CloneItems += actualHandler;
			return new Subscription(() => diagram.CloneItems -= actualHandler);
		}
		/// <summary>
		/// Core handlers read these args through the explicit interface members of
		/// DiagramCustomGetSerializableItemPropertiesEventArgs, which return its constructor
		/// values.
		/// </summary>
		Subscription IDiagramEvents.SubscribeCustomGetSerializableItemProperties(Action<IDiagramCustomGetSerializableItemPropertiesEventArgs> handler) {
            var actualHandler = new EventHandler<DiagramCustomGetSerializableItemPropertiesEventArgs>((o, e) => handler(e));
			diagram.CustomGetSerializableItemProperties += actualHandler;
			return new Subscription(() => diagram.CustomGetSerializableItemProperties -= actualHandler);
		}
		/// <summary>
		/// This is subscribed independently of the editable-properties event below. Any order
		/// between the two is decided by the control that raises them, not here.
		/// </summary>
		Subscription IDiagramEvents.SubscribeCustomGetEditableItemPropertiesCacheKey(Action<IDiagramCustomGetEditableItemPropertiesCacheKeyEventArgs> handler) {
            var actualHandler = new EventHandler<DiagramCustomGetEditableItemPropertiesCacheKeyEventArgs>((o, e) => handler(e));
			diagram.CustomGetEditableItemPropertiesCacheKey += actualHandler;
			return new Subscription(() => diagram.CustomGetEditableItemPropertiesCacheKey -= actualHandler);
		}
		/// <summary>
		/// Core handlers get the item through the explicit Item member and so receive the
		/// ToCoreItem result, not the DiagramItem.
		/// </summary>
		Subscription IDiagramEvents.SubscribeCustomGetEditableItemProperties(Action<IDiagramCustomGetEditableItemPropertiesEventArgs> handler) {
            var actualHandler = new EventHandler<DiagramCustomGetEditableItemPropertiesEventArgs>((o, e) => handler(e));
			diagram.CustomGetEditableItemProperties += actualHandler;
			return new Subscription(() => diagram.CustomGetEditableItemProperties -= actualHandler);
		}
	}

}
