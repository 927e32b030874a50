/*
 * Checks model rules on objects built in memory: averages over a student's ratings, subject
 * visibility by tags and class year, how a rating maps its current and history values onto terms,
 * equality in hash sets, and the student hash. Three helpers build a subject, a student in class
 * "5c" of year 5, and a rating added to that student. Each test starts from fresh objects made by
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Extensions;
using Xunit;

namespace Jalbebex.Ttg.Tests
{
    [Collection("Database")]
    public class ModelRulesTests
    {
        /// <summary>
        /// Sets the four properties that the averages and visibility tests vary. isVisible goes to
        /// IsVisible5, which the visibility test pairs with class year 5.
        /// </summary>
        private static Subject CreateSubject(string title, bool isGrade, bool isVisible, decimal weight)
        {
            var subject = Subject.CreateNew(true);
            subject.Title = title;
            subject.IsGrade = isGrade;
            subject.IsVisible5 = isVisible;
            subject.Weight = weight;
            return subject;
        }

        /// <summary>
        /// Last name, first name, gender and birthday make up the hash input
        /// "MusterMaxm09.03.2014". Class year 5 is the year the rating test treats as current.
        /// </summary>
        private static Student CreateStudent()
        {
            var schoolClass = SchoolClass.CreateNew(true);
            schoolClass.ClassName = "5c";
            schoolClass.ClassYear = 5;
            var student = Student.CreateNew(schoolClass, true);
            student.LastName = "Muster";
            student.FirstName = "Max";
            student.Gender = "m";
            student.Birthday = new DateTime(2014, 3, 9);
            return student;
        }

        private static void Rate(Student student, Subject subject, string grade)
        {
            var rating = Rating.CreateNew(student, subject, true);
            rating.Current = grade;
            // The averages are read from student.Ratings, so each rating is added there.
            student.Ratings.Add(rating);
        }

        [Fact]
        public void Averages_CountVisibleGradeSubjectsWithTheirWeights()
        {
            var student = CreateStudent();
            Rate(student, CreateSubject("Mathematik", true, true, 2.0m), "1+");
            Rate(student, CreateSubject("Deutsch", true, true, 1.0m), "3-");
            Rate(student, CreateSubject("Musik", true, true, 0.0m), "2,5");
            Rate(student, CreateSubject("Kunst", true, false, 1.0m), "6");
            Rate(student, CreateSubject("Arbeitsverhalten", false, true, 1.0m), "5");
            Rate(student, CreateSubject("Religion", true, true, 1.0m), "");

            // Only Mathematik, Deutsch and Musik count. Kunst is not visible, Arbeitsverhalten is
            // no grade subject and Religion has no grade. Both asserts hold with "1+" read as 1
            // and "3-" as 3: plain (1 + 3 + 2.5) / 3 = 6.5 / 3, and weighted 2·1 + 1·3 + 0·2.5 = 5
            // over 3.
            Assert.Equal(6.5m / 3, student.Average);
            Assert.Equal(5.0m / 3, student.WeightedAverage);

            // A student without ratings yields 0, with no grades to divide by.
            Assert.Equal(0.0m, CreateStudent().Average);
        }

        [Fact]
        public void Visibility_FollowsTagsAndClassYear()
        {
            var student = CreateStudent();
            var german = CreateSubject("Deutsch", true, true, 1.0m);
            var inclusionGerman = CreateSubject("Deutsch RIK", true, false, 1.0m);
            inclusionGerman.SetTag("RIK");

            // Marked visible and untagged, Deutsch shows for year 5 but not for year 6, and the
            // RIK subject stays hidden from an untagged student.
            Assert.True(german.GetVisibility(5, student));
            Assert.False(german.GetVisibility(6, student));
            Assert.False(inclusionGerman.GetVisibility(5, student));

            // Once the student carries RIK, the untagged subject hides and the RIK subject shows,
            // although its visibility flag is off.
            student.SetTag("RIK");
            Assert.False(german.GetVisibility(5, student));
            Assert.True(inclusionGerman.GetVisibility(5, student));

            // A student tagged HS loses the untagged subject until the subject is tagged HS as
            // well.
            student.ClearAllTags();
            student.SetTag("HS");
            Assert.False(german.GetVisibility(5, student));
            german.SetTag("HS");
            Assert.True(german.GetVisibility(5, student));
        }

        [Fact]
        public void Rating_MapsCurrentAndHistoryToTheTermsOfTheClass()
        {
            var student = CreateStudent();
            var rating = Rating.CreateNew(student, CreateSubject("Englisch", true, true, 1.0m), true);
            var term = student.SchoolClass.GetClassTerm();
            // This is the term before the current one. In term 1 it is term 2 of year 4; in term 2
            // it is term 1 of year 5.
            var previousYear = term == 1 ? 4 : 5;
            var previousTerm = term == 1 ? 2 : 1;

            rating.SetValue(5, term, "3");
            Assert.Equal("3", rating.Current);

            // History answers for the term before the current one.
            rating.History = "4";
            Assert.Equal("4", rating.GetValue(previousYear, previousTerm));

            rating.Current = "2";
            Assert.Equal("3", rating.GetValue(5, term));
            // A year of 14 is out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => rating.GetValue(14, 1));
        }

        [Fact]
        public void EqualModels_FindEachOtherInSets()
        {
            // A pair with the same Id but a different LastName or Text is still found in a hash
            // set, so equality and hash code do not rest on those fields.
            var student = CreateStudent();
            var renamed = CreateStudent();
            renamed.Id = student.Id;
            renamed.LastName = "Musterfrau";
            Assert.Contains(renamed, new HashSet<Student> { student });

            var textModule = TextModule.CreateNew(true);
            textModule.Text = "liest gern.";
            var edited = TextModule.CreateNew(true);
            edited.Id = textModule.Id;
            edited.Text = "liest sehr gern.";
            Assert.Contains(edited, new HashSet<TextModule> { textModule });
        }

        [Fact]
        public void StudentHash_IsSha256OfNameGenderAndBirthday()
        {
            // The input joins last name, first name, gender and birthday as dd.MM.yyyy with no
            // separators. The digest is compared as lowercase hex.
            var expected = SHA256.HashData(Encoding.UTF8.GetBytes("MusterMaxm09.03.2014"));

            Assert.Equal(Convert.ToHexString(expected).ToLowerInvariant(), CreateStudent().GetSha256());
        }
    }
}
