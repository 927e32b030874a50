// Stand-in for System.Windows.Interactivity (Blend SDK): behaviours, triggers and actions attached through Interaction.
using System;
using System.Collections.ObjectModel;
using System.Reflection;

namespace System.Windows.Interactivity
{
  public interface IAttachedObject
  {
    DependencyObject AssociatedObject { get; }
    void Attach(DependencyObject dependencyObject);
    void Detach();
  }

  public static class Interaction
  {
    private static readonly DependencyProperty BehaviorsProperty =
      DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));
    private static readonly DependencyProperty TriggersProperty =
      DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

    public static BehaviorCollection GetBehaviors(DependencyObject obj)
    {
      var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
      if (behaviors == null)
      {
        behaviors = new BehaviorCollection(obj);
        obj.SetValue(BehaviorsProperty, behaviors);
      }
      return behaviors;
    }

    public static TriggerCollection GetTriggers(DependencyObject obj)
    {
      var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
      if (triggers == null)
      {
        triggers = new TriggerCollection(obj);
        obj.SetValue(TriggersProperty, triggers);
      }
      return triggers;
    }
  }

  /// <summary>A collection that attaches its items to the owner as they are added and detaches them as they leave.</summary>
  public class AttachableCollection<T> : Collection<T> where T : IAttachedObject
  {
    private readonly DependencyObject owner;

    internal AttachableCollection(DependencyObject owner)
    {
      this.owner = owner;
    }

    /// <summary>
    /// Clear and replacing an item by index do not go through these overrides here, so they neither
    /// detach nor attach; the Blend SDK collections do both.
    /// </summary>
    protected override void InsertItem(int index, T item)
    {
      base.InsertItem(index, item);
      if (owner != null)
        item.Attach(owner);
    }

    protected override void RemoveItem(int index)
    {
      this[index].Detach();
      base.RemoveItem(index);
    }
  }

  public sealed class BehaviorCollection : AttachableCollection<Behavior>
  {
    internal BehaviorCollection(DependencyObject owner) : base(owner) { }
  }

  public sealed class TriggerCollection : AttachableCollection<TriggerBase>
  {
    internal TriggerCollection(DependencyObject owner) : base(owner) { }
  }

  public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
  {
    internal TriggerActionCollection(DependencyObject owner) : base(owner) { }
  }

  /// <summary>What behaviours, triggers and actions share: the object they are attached to.</summary>
  public abstract class AttachedObject : DependencyObject, IAttachedObject
  {
    public DependencyObject AssociatedObject { get; private set; }

    public virtual void Attach(DependencyObject dependencyObject)
    {
      AssociatedObject = dependencyObject;
      OnAttached();
    }

    public virtual void Detach()
    {
      OnDetaching();
      AssociatedObject = null;
    }

    protected virtual void OnAttached() { }

    protected virtual void OnDetaching() { }
  }

  public abstract class Behavior : AttachedObject
  {
  }

  public abstract class Behavior<T> : Behavior where T : DependencyObject
  {
    /// <summary>
    /// A wrongly typed object gives null here; the Blend SDK's Behavior&lt;T&gt; throws
    /// InvalidOperationException on attach.
    /// </summary>
    protected new T AssociatedObject => base.AssociatedObject as T;
  }

  public abstract class TriggerAction : AttachedObject
  {
    internal void CallInvoke(object parameter) => Invoke(parameter);

    protected abstract void Invoke(object parameter);
  }

  public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
  {
    protected new T AssociatedObject => base.AssociatedObject as T;
  }

  /// <summary>An action on a target: the element named by TargetName, else the associated object.</summary>
  public abstract class TargetedTriggerAction<T> : TriggerAction<UIElement> where T : class
  {
    public string TargetName { get; set; }

    public object TargetObject { get; set; }

    protected T Target
    {
      get
      {
        if (TargetObject != null)
          return TargetObject as T;
        if (!string.IsNullOrEmpty(TargetName) && base.AssociatedObject is FrameworkElement element)
          return element.FindName(TargetName) as T;
        return base.AssociatedObject as T;
      }
    }
  }

  public abstract class TriggerBase : AttachedObject
  {
    protected TriggerBase()
    {
      // Actions are created without an owner, so actions added after the trigger is attached are
      // not attached; the Blend SDK attaches them.
      Actions = new TriggerActionCollection(null);
    }

    public TriggerActionCollection Actions { get; }

    public override void Attach(DependencyObject dependencyObject)
    {
      foreach (var action in Actions)
        action.Attach(dependencyObject);
      base.Attach(dependencyObject);
    }

    public override void Detach()
    {
      base.Detach();
      foreach (var action in Actions)
        action.Detach();
    }

    protected void InvokeActions(object parameter)
    {
      foreach (var action in Actions)
        action.CallInvoke(parameter);
    }
  }

  /// <summary>Invokes its actions when the associated object raises the named event.</summary>
  public class EventTrigger : TriggerBase
  {
    private Delegate handler;

    /// <summary>
    /// EventName stays null here, so attaching throws in GetEvent; the Blend SDK's EventTrigger
    /// defaults to Loaded.
    /// </summary>
    public EventTrigger() { }

    public EventTrigger(string eventName)
    {
      EventName = eventName;
    }

    public string EventName { get; set; }

    protected override void OnAttached()
    {
      EventInfo info = AssociatedObject.GetType().GetEvent(EventName);
      if (info == null)
        throw new ArgumentException($"Event '{EventName}' not found on {AssociatedObject.GetType().Name}.");
      MethodInfo method = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
      handler = Delegate.CreateDelegate(info.EventHandlerType, this, method);
      info.AddEventHandler(AssociatedObject, handler);
    }

    protected override void OnDetaching()
    {
      AssociatedObject.GetType().GetEvent(EventName)?.RemoveEventHandler(AssociatedObject, handler);
    }

    private void OnEvent(object sender, EventArgs args) => InvokeActions(args);
  }
}
