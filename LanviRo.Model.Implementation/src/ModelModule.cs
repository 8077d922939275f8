/*
 * Registers the model layer's interface-to-implementation bindings with the Ninject kernel when
 * the module loads. The user and device models come from DtModel.Instance rather than being
 * constructed, three friend-source bindings are chosen by a context variable, and the friend, sync
 * and sync-setting types have no singleton marking.
 */
using Ninject.Core;
using Ninject.Core.Activation;
using Ninject.Core.Behavior;
using Ninject.Core.Conditions;
using Ninject.Core.Parameters;
using Ninject.Core.Planning;
using Ninject.Conditions;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;

namespace LanviRo.Model.Implementation
{
	public class ModelModule : StandardModule
	{
		public override void Load ()
		{
			// Singletons share one instance for the whole kernel; unmarked bindings give a new
			// instance on each request.
			// The user and device models are the ones DtModel holds, so both reach one instance.
			Bind<IUserModel> ().ToMethod (context => DtModel.Instance.User).Using<SingletonBehavior> ();
			Bind<IDeviceModel> ().ToMethod (context => DtModel.Instance.DeviceManager).Using<SingletonBehavior> ();
			// Every caller shares one ApplicationSettingModel, so values loaded into it by one
			// caller are seen by all.
			Bind<IApplicationSettingModel> ().To<ApplicationSettingModel> ().Using<SingletonBehavior> ();
			Bind<IWindowsRegistryUserPreferencesModel> ().To<WindowsRegistryUserPreferencesModel> ().Using<SingletonBehavior> ();
			Bind<IFormStateModel> ().To<FormStateModel> ();

			// Resolving IFriendSource needs the context variable FriendSource set to Yahoo,
			// Hotmail or Gmail; each value matches exactly one binding, and each of the three
			// keeps its own singleton.
			Bind<IFriendSource> ().To<YahooFriendSource> ().Only (	When.Context.Variable ("FriendSource").EqualTo("Yahoo")).Using<SingletonBehavior>();
			Bind<IFriendSource> ().To<HotmailFriendSource> ().Only (When.Context.Variable ("FriendSource").EqualTo("Hotmail")).Using<SingletonBehavior>();
			Bind<IFriendSource> ().To<GmailFriendSource> ().Only (	When.Context.Variable ("FriendSource").EqualTo("Gmail")).Using<SingletonBehavior>();

			Bind<ISourceFriend> ().To<SourceFriend> ();

			Bind<IExecuteSyncCommand> ().To<ExecuteSyncCommand> ();

			// The settings and the save command resolve separately, so a command is not handed
			// these settings by the binding.
			Bind<ISyncSettings> ().To<SyncSettings> ();
			Bind<ISaveSyncSettingCommand> ().To<SaveSyncSettingCommand> ();

			Bind<ICommandLine> ().To<CommandLine> ().Using<SingletonBehavior> ();

		}
	}
}
