/*
 * Wraps an object as a node in a bindable tree, with child nodes and selection and expansion
 * flags. Both flags raise PropertyChanged only when their value actually changes. Selection
 * cascades down the tree, but expansion does not.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Jalbebex.Ttg.Engine.Diagnostics;


namespace Jalbebex.Ttg.Data
{
   public sealed class HierarchicalWrapper<T> : INotifyPropertyChanged where T : class
   {
      #region Constructors

      public HierarchicalWrapper(T obj, string hint = null)
      {
         Release.Validate<ArgumentNullException>(obj != null);

         Object = obj;
         Children = new ObservableCollection<HierarchicalWrapper<T>>();
         Hint = hint;
      }

      #endregion


      #region Methods

      private void RaisePropertyChanged(string propertyName)
      {
         if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }

      #endregion


      public event PropertyChangedEventHandler PropertyChanged;

      public ObservableCollection<HierarchicalWrapper<T>> Children { get; private set; }

      public object Object { get; private set; }

      public string Hint { get; set; }

      private bool isSelected;
      public bool IsSelected
      {
         get
         {
            return this.isSelected;
         }
         set
         {
            // Setting the same value returns early, so no event fires and nothing cascades. A
            // child that already has the new value stops the cascade there, and its own
            // descendants keep their state.
            if (this.isSelected != value)
            {
               this.isSelected = value;
               this.RaisePropertyChanged("IsSelected");
               // Goes through the IsSelected setter of each child, so the change spreads
               // recursively through the whole subtree.
               foreach (var c in Children)
               {
                  c.IsSelected = this.isSelected;
               }
            }
         }
      }

      private bool isExpanded;
      public bool IsExpanded
      {
         get
         {
            return this.isExpanded;
         }
         set
         {
            if (this.isExpanded != value)
            {
               this.isExpanded = value;
               this.RaisePropertyChanged("IsExpanded");
            }
         }
      }
   }
}
