using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Jalbebex.Ttg.Engine.Xaml
{
  public static class VisualTreeHelperExtensions
  {
    /// <summary>
    /// The search starts at the parent, so the object itself never matches. It returns null when no
    /// ancestor is a T. VisualTreeHelper.GetParent accepts only Visual or Visual3D.
    /// </summary>
    public static T FindAncestor<T>(this DependencyObject dependencyObject) where T : class
    {
      DependencyObject parent = dependencyObject;
      do
      {
        parent = VisualTreeHelper.GetParent(parent);
      }
      while (parent != null && !(parent is T));
      return parent as T;
    }

    /// <summary>
    /// This is a depth-first search in pre-order. A match is yielded, and its own descendants are
    /// searched as well.
    /// </summary>
    public static IEnumerable<T> FindChildren<T>(this DependencyObject source) where T : DependencyObject
    {
      if (source != null)
      {
        var children = source.GetChildObjects();
        foreach (var child in children)
        {
          if (child != null && child is T)
            yield return (T)child;
          foreach (var subChild in FindChildren<T>(child))
            yield return subChild;
        }
      }
    }

    /// <summary>
    /// This method is an alternative to WPFs <see cref="VisualTreeHelper.GetChild"/> method, which also
    /// supports content elements. Keep in mind that for content element,
    /// this method falls back to the logical tree of the element!
    /// </summary>
    /// <param name="parent"> The item to be processed.</param>
    /// <returns> The submitted item's child elements, if available.</returns>
    public static IEnumerable<DependencyObject> GetChildObjects(this DependencyObject parent)
    {
      if (parent == null) yield break;

      // FrameworkElements use the logical tree, so children created by templates are not visited
      // below them.
      if (parent is ContentElement || parent is FrameworkElement)
      {
        //use the logical tree for content / framework elements
        foreach (object obj in LogicalTreeHelper.GetChildren(parent))
        {
          if (obj is DependencyObject) yield return (DependencyObject)obj;
        }
      }
      else
      {
        //use the visual tree per default
        int count = VisualTreeHelper.GetChildrenCount(parent);
        for (int i = 0; i < count; i++)
        {
          yield return VisualTreeHelper.GetChild(parent, i);
        }
      }
    }
  }
}
