/*
 * Holds the choices of a dialog that needs a school class, one of three data sources, and at least
 * one of grades or judgements, and reports through CanProceed whether those choices are complete.
 * The constructor builds the class list once and puts the wildcard entry first. The three
 * data-source flags act as one exclusive group, where turning one on clears the other two, while
 * grades and judgements are independent of each other. Proceed accepts whatever is chosen, so
 * CanProceed is the only gate.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    public sealed class ActionsViewModel : ViewModelBase, IProceedControl
    {
        /// <summary>
        /// Sort sets the repository order, and the wildcard is then inserted at index 0. With
        /// classes 5a and 5b the list reads all-classes, 5a, 5b, and an empty repository still
        /// yields the single wildcard entry.
        /// </summary>
        public ActionsViewModel()
        {
            var sorted = new List<SchoolClass>(SchoolClass.Repository.Sort());
            sorted.Insert(0, Wildcard.AllSchoolClasses);

            SchoolClasses = new ReadOnlyCollection<SchoolClass>(sorted);
        }

        public ReadOnlyCollection<SchoolClass> SchoolClasses { get; private set; }

        /// <summary>
        /// Starts as null, which keeps CanProceed false until a class, including the wildcard, is
        /// picked.
        /// </summary>
        private SchoolClass selectedSchoolClass;
        public SchoolClass SelectedSchoolClass
        {
            get { return selectedSchoolClass; }
            set
            {
                if (selectedSchoolClass != value)
                {
                    selectedSchoolClass = value;
                    RaisePropertyChanged("SelectedSchoolClass");
                }
            }
        }

        private bool isLastTermDataSelected;
        public bool IsLastTermDataSelected
        {
            get { return isLastTermDataSelected; }
            // Setting this to true clears the other two data-source flags. Their setters receive
            // false and skip the clearing branch, so the cascade stops after one level. Setting it
            // to false changes no other flag, so all three can be off at once.
            set
            {
                if (isLastTermDataSelected != value)
                {
                    isLastTermDataSelected = value;
                    if (isLastTermDataSelected)
                    {
                        IsLastYearDataSelected = false;
                        IsEmptyDataSelected = false;
                    }
                    RaisePropertyChanged("IsLastTermDataSelected");
                }
            }
        }

        private bool isLastYearDataSelected;
        public bool IsLastYearDataSelected
        {
            get { return isLastYearDataSelected; }
            // Follows the same exclusive rule as IsLastTermDataSelected. For example, with
            // last-term on, setting this to true raises the last-term change first and this
            // property's change last.
            set
            {
                if (isLastYearDataSelected != value)
                {
                    isLastYearDataSelected = value;
                    if (isLastYearDataSelected)
                    {
                        IsLastTermDataSelected = false;
                        IsEmptyDataSelected = false;
                    }
                    RaisePropertyChanged("IsLastYearDataSelected");
                }
            }
        }

        private bool isEmptyDataSelected;
        public bool IsEmptyDataSelected
        {
            get { return isEmptyDataSelected; }
            set
            {
                if (isEmptyDataSelected != value)
                {
                    isEmptyDataSelected = value;
                    if (isEmptyDataSelected)
                    {
                        IsLastTermDataSelected = false;
                        IsLastYearDataSelected = false;
                    }
                    RaisePropertyChanged("IsEmptyDataSelected");
                }
            }
        }

        private bool isGradesSelected;
        public bool IsGradesSelected
        {
            get { return isGradesSelected; }
            set
            {
                if (isGradesSelected != value)
                {
                    isGradesSelected = value;
                    RaisePropertyChanged("IsGradesSelected");
                }
            }
        }

        private bool isJudgementsSelected;
        public bool IsJudgementsSelected
        {
            get { return isJudgementsSelected; }
            set
            {
                if (isJudgementsSelected != value)
                {
                    isJudgementsSelected = value;
                    RaisePropertyChanged("IsJudgementsSelected");
                }
            }
        }

        public bool CanProceed
        {
            get
            {
                return SelectedSchoolClass != null && (IsLastTermDataSelected || IsLastYearDataSelected || IsEmptyDataSelected) && (IsGradesSelected || IsJudgementsSelected);
            }
        }

        /// <summary>
        /// Always returns true, so only CanProceed can hold the dialog back.
        /// </summary>
        public bool Proceed()
        {
            return true;
        }
    }
}
