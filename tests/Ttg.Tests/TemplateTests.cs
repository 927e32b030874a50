/*
 * Checks, in a fresh temporary directory that is removed at the end, that a TemplateCategory lists
 * only files with its extension. It also checks that the category adds a template made by its
 * factory callback and renames a template together with a same-named file of another extension.
 */
using System;
using System.IO;
using System.Linq;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Reporting;
using Xunit;

namespace Jalbebex.Ttg.Tests
{
    public class TemplateTests
    {
        [Fact]
        public void CategoryCreatesAndRenamesTemplatesInItsFolder()
        {
            var directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                // A file with another extension, which the category must not list.
                File.WriteAllText(Path.Combine(directory, "Fremd.rtf"), string.Empty);
                var category = new TemplateCategory("Listen", directory, ".repx", c =>
                {
                    var template = new FileTemplate(Path.Combine(c.Directory, "Neue Liste" + c.Extension));
                    template.Save();
                    return new TemplateInfo(template.Path);
                });
                TemplateInfo created = null;

                category.CreateNewTemplate(t => created = t);

                Assert.Equal("Neue Liste", created.Name);
                Assert.Same(created, Assert.Single(category.Templates));

                // A note with the same base name as the template, which the rename is expected to
                // carry along.
                File.WriteAllText(Path.ChangeExtension(created.Path, ".txt"), "Notiz");
                category.RenameTemplate(created, "Klassenliste");

                Assert.Equal(new[] { "Klassenliste" }, category.Templates.Select(t => t.Name));
                Assert.False(File.Exists(created.Path));
                Assert.Equal("Notiz", File.ReadAllText(Path.Combine(directory, "Klassenliste.txt")));
                var renamed = new FileTemplate(category.Templates[0].Path);
                renamed.Load();
                Assert.True(renamed.IsLoaded);
            }
            finally
            {
                // Recursive delete, so the test leaves nothing behind even when an assertion
                // fails.
                Directory.Delete(directory, true);
            }
        }
    }
}
