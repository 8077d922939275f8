/*
 * Declares a view that shows a message made of a caption, a title and a body.
 */
namespace LanviRo.Desktop.Interfaces
{
    public interface IResultView
    {
        void Show(string caption, string title, string body);
		}
}
