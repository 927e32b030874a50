/*
 * Checks two Noon dialog view models: password strength and confirmation in
 * NoonUnlockSchoolViewModel, and that saving the Teamwork view model keeps a favorites file
 * written before it.
 */
using System.IO;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Engine.IO;
using Xunit;

namespace Jalbebex.Ttg.Tests
{
    [Collection("Database")]
    public class NoonDialogTests
    {
        [Fact]
        public void UnlockSchoolDialog_RatesDictionaryWordsWeaker_AndNeedsTheSamePasswordTwice()
        {
            var viewModel = new NoonUnlockSchoolViewModel();

            // Same length and character classes; only the first holds a word of the German dictionary.
            viewModel.AdminPassword = "Sommer12";
            // The dictionary word costs one point: 3 against 4.
            Assert.Equal(3, viewModel.PasswordStrength);
            viewModel.AdminPassword = "Qwvxzt12";
            Assert.Equal(4, viewModel.PasswordStrength);
            viewModel.AdminPassword = "Password";
            Assert.Equal(2, viewModel.PasswordStrength);

            // CanProceed needs an equal confirmation; a strength of 2 does not block it.
            Assert.False(viewModel.CanProceed);
            viewModel.AdminPasswordConfirmation = "Qwvxzt13";
            Assert.False(viewModel.IsConfirmed);
            Assert.False(viewModel.CanProceed);
            viewModel.AdminPasswordConfirmation = "Password";
            Assert.True(viewModel.CanProceed);
        }

        [Fact]
        public void Teamwork_SavedBeforeTheUsersAreLoaded_KeepsTheFavorites()
        {
            // The file is written into Folder.DynamicData before the view model exists, so Save
            // runs before any users are loaded.
            string favorites = Path.Combine(Folder.DynamicData, "Teamwork.Favorites");
            File.WriteAllLines(favorites, new[] { "frau.berg" });
            try
            {
                Assert.True(new Noon.NoonViewModel().Save());
                Assert.Equal(new[] { "frau.berg" }, File.ReadAllLines(favorites));
            }
            finally
            {
                // The file is deleted even when an assert fails, so no later test finds it.
                File.Delete(favorites);
            }
        }
    }
}
