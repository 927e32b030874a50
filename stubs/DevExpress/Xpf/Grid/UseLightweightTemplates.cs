// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): which parts of a grid use lightweight templates.
using System;

namespace DevExpress.Xpf.Grid
{
    [Flags]
    public enum UseLightweightTemplates
    {
        None = 0,
        Row = 1,
        Cell = 2
    }
}
