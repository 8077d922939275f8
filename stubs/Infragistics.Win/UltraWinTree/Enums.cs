// Stand-in for the Infragistics.Win.UltraWinTree enumerations (NetAdvantage WinForms) that the forms
// set on trees, nodes and overrides. The designers also cast plain numbers to some of them; a number
// without a name here behaves like Default.
namespace Infragistics.Win.UltraWinTree
{
    /// <summary>
    /// How a node is drawn. CheckBox (1, the value the sync view's trees set) gives the nodes
    /// check boxes.
    /// </summary>
    public enum NodeStyle
    {
        Default = 0,
        CheckBox = 1
    }

    /// <summary>
    /// How nodes are selected and dragged.
    /// </summary>
    public enum SelectType
    {
        Default = 0,
        ExtendedAutoDrag = 1
    }

    /// <summary>
    /// When the tree shows scroll bars.
    /// </summary>
    public enum Scrollbar
    {
        Default = 0,
        ShowIfNeeded = 1
    }

    /// <summary>
    /// When the expand/collapse indicators are hidden.
    /// </summary>
    public enum HideExpansionIndicators
    {
        Default = 0,
        Never = 1
    }

    /// <summary>
    /// Where Reposition puts a node relative to the target node.
    /// </summary>
    public enum NodePosition
    {
        Previous = 0,
        Next = 1
    }

    /// <summary>
    /// When a node's text may be edited.
    /// </summary>
    public enum AllowCellEdit
    {
        Default = 0,
        WhenActive = 1,
        OneClick = 2
    }

    public enum TabNavigation
    {
        Default = 0,
        ActiveCellNavigation = 1
    }

    /// <summary>
    /// What a click on a node's text does.
    /// </summary>
    public enum CellClickAction
    {
        Default = 0,
        EditStartSelect = 1
    }
}
