/*
 * Holds collections for the UI. SubjectsSet keeps a titled, reorderable list of subjects that
 * binders see only through a read-only observable view. SelectableObject wraps any item with an
 * IsSelected flag that raises PropertyChanged. All SubjectsSet mutations go through its private
 * ObservableCollection, so the exposed ReadOnlyObservableCollection relays each add, remove and
 * move to bound controls. The Can... methods are the guards for the matching Move... methods,
 * which do no range check of their own.
 */
using System;
using System.Collections.Generic;
using Jalbebex.Ttg.Engine.Core;

namespace Jalbebex.Ttg.Framework
{
    public class SubjectsSet
    {
        private readonly System.Collections.ObjectModel.ObservableCollection<BusinessLogicLayer.Models.Subject> subjects;

        public SubjectsSet(string title, IEnumerable<BusinessLogicLayer.Models.Subject> subjects)
            : base()
        {
            Engine.Diagnostics.Release.Validate<ArgumentNullException>(title != null);
            Engine.Diagnostics.Release.Validate<ArgumentNullException>(subjects != null);

            Title = title;
            // Copies the input sequence, so later changes to the caller's collection do not reach
            // this set.
            this.subjects = new System.Collections.ObjectModel.ObservableCollection<BusinessLogicLayer.Models.Subject>(subjects);
            Subjects = new System.Collections.ObjectModel.ReadOnlyObservableCollection<BusinessLogicLayer.Models.Subject>(this.subjects);
        }

        public string Title { get; private set; }

        public System.Collections.ObjectModel.ReadOnlyObservableCollection<BusinessLogicLayer.Models.Subject> Subjects { get; private set; }

        public void MoveSubjectUp(BusinessLogicLayer.Models.Subject subject)
        {
            Engine.Diagnostics.Release.Validate<ArgumentNullException>(subject != null);

            int index = subjects.IndexOfReference(subject);
            // Requires CanMoveSubjectUp to be true: for index 2 the subject is removed and
            // reinserted at 1, swapping it with its predecessor.
            subjects.RemoveAt(index);
            subjects.Insert(index - 1, subject);
        }

        public bool CanMoveSubjectUp(BusinessLogicLayer.Models.Subject subject)
        {
            Engine.Diagnostics.Release.Validate<ArgumentNullException>(subject != null);

            return subjects.IndexOfReference(subject) > 0;
        }

        public void MoveSubjectDown(BusinessLogicLayer.Models.Subject subject)
        {
            Engine.Diagnostics.Release.Validate<ArgumentNullException>(subject != null);

            int index = subjects.IndexOfReference(subject);
            subjects.RemoveAt(index);
            // After RemoveAt the list is one shorter, so Insert at index + 1 is valid only when
            // the subject was not last, which CanMoveSubjectDown checks; e.g. index 1 of 3 ends at
            // 2.
            subjects.Insert(index + 1, subject);
        }

        public bool CanMoveSubjectDown(BusinessLogicLayer.Models.Subject subject)
        {
            Engine.Diagnostics.Release.Validate<ArgumentNullException>(subject != null);

            // True only when some item follows the subject; e.g. index 2 with count 3 gives 3 < 3,
            // which is false.
            return (subjects.IndexOfReference(subject) + 1) < subjects.Count;
        }

        public int GetIndex(BusinessLogicLayer.Models.Subject subject)
        {
            // Unlike the other members, this uses IndexOf, which matches by Equals and returns -1
            // when the subject is absent.
            return this.subjects.IndexOf(subject);
        }

        public void Add(BusinessLogicLayer.Models.Subject subject)
        {
            Engine.Diagnostics.Release.Validate<ArgumentNullException>(subject != null);

            this.subjects.Add(subject);
        }

        public void Remove(BusinessLogicLayer.Models.Subject subject)
        {
            Engine.Diagnostics.Release.Validate<ArgumentNullException>(subject != null);

            // Removes only the first matching item and does nothing if the subject is absent.
            this.subjects.Remove(subject);
        }
    }
}

    /// <summary>
    /// Some utilities to generalize a <see cref="IEnumerable{T}"/>
    /// and make its items selectable in a user interface
    /// </summary>
namespace Jalbebex.Ttg.Framework
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    /// <summary>
    /// A generic class to provide any object with the necessary infrastructure
    /// to make it selectable in a UI, e.g. in a <see cref="ListView"/>.
    /// </summary>
    public class SelectableObject<T>: INotifyPropertyChanged
    {
        private bool isSelected = false;

        public SelectableObject(T @object, bool isSelected = false)
        {
            Object = @object;
            IsSelected = isSelected;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public T Object { get; private set; }

        public bool IsSelected {
            get { return this.isSelected; }

            set {
                // Raising only on a real change keeps bound controls from re-reading an unchanged
                // value.
                if (isSelected != value) {
                    this.isSelected = value;
                    this.RaisePropertyChanged("IsSelected");
                }
            }
        }
        public override string ToString()
        {
            return Object.ToString();
        }

        private void RaisePropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
