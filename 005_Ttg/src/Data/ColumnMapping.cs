/*
 * Pairs each source column with a new target column at the same index. Only the required flag is
 * copied, and the target name is left empty. Both lists are exposed as read-only observable views.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Jalbebex.Ttg.Data
{
    public sealed class ColumnMapping
    {
        private readonly ObservableCollection<Column> sourceColumns;
        private readonly ObservableCollection<Column> targetColumns;

        public ColumnMapping(IEnumerable<Column> sourceColumns)
        {
            List<Column> sourceColumnList = sourceColumns.ToList();
            var targetColumnList = new List<Column>();

            for (int i = 0; i < sourceColumnList.Count; i++)
            {
                // Targets start without a name, so every target copied from a required source is
                // invalid until it is named.
                targetColumnList.Add(new Column(sourceColumnList[i].IsRequired));
            }

            this.sourceColumns = new ObservableCollection<Column>(sourceColumnList);
            this.targetColumns = new ObservableCollection<Column>(targetColumnList);
            // The wrappers share the private collections, so callers see later changes but cannot
            // add or remove columns.
            SourceColumns = new ReadOnlyObservableCollection<Column>(this.sourceColumns);
            TargetColumns = new ReadOnlyObservableCollection<Column>(this.targetColumns);
        }

        public ReadOnlyObservableCollection<Column> SourceColumns { get; private set; }

        public ReadOnlyObservableCollection<Column> TargetColumns { get; private set; }
    }
}
