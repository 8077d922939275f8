/*
 * Builds a user badge: Start pulls a user model and a badge view from the shared injection kernel,
 * giving the view an empty "user" argument and the default person thumbnail, and callers then read
 * the view through UserBadgeView. Stop does nothing, so nothing is released.
 */
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Forms;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using LanviRo.Services;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Ninject.Core.Parameters;
using CommonFunctions=Solbenex.Components.Common.CommonFunctions;

namespace LanviRo.Desktop.Controllers
{
    class UserBadgeController : IController
    {
        #region member fields
        private IUserModel userModel;
        private IUserBadgeView userBadgeView;
        #endregion

        #region IController Members

        /// <summary>
        /// Null until Start has run; each Start replaces it with whatever the kernel returns.
        /// </summary>
        public IUserBadgeView UserBadgeView{get { return userBadgeView; }}

        public void Start()
        {
            userModel = Solbenex.Components.Common.DTInject.Kernel.Get<IUserModel>();
		    userBadgeView = Solbenex.Components.Common.DTInject.Kernel.Get<IUserBadgeView>(With.Parameters.ConstructorArgument("user",string.Empty).ConstructorArgument("thumbnail", CommonFunctions.PersonDefaultThumbnail));
            
		}

        public void Stop()
        {
        }

   

        #endregion

        
    }
}
