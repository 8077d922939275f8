/*
 * Internal user badge whose name and thumbnail are read as properties and set through methods.
 */
using System.Windows.Forms;
using System.Drawing;

namespace LanviRo.Desktop.Interfaces
{
	interface IUserBadgeView
	{
		string UserName { get; }

		Image UserThumbnail { get; }

		void SetUserThumbnail(Image image);

		void SetUserName(string userName);

		DockStyle Fill { get; set; }
	}
}
