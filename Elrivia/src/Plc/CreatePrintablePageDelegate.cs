using System.Windows;
using System.Windows.Documents;

namespace Elrivia.Plc
{
    /// <summary>
    /// Draws the part of a diagram that starts at pageOrigin onto a page of the given size.
    /// </summary>
    public delegate FixedPage CreatePrintablePageDelegate( Size pageSize, Point pageOrigin );
}
