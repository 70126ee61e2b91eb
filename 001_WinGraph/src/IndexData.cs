/*
 * Declares one lookup that returns an untyped object for an integer index.
 */
namespace WinGraph
{
    interface IndexData
    {
        object GetColumnData(int index);
    }
}
