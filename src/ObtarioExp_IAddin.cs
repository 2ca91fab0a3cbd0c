/*
 * Registers the add-in with the host: it subscribes one notification handler to the registration
 * and menu-selection notifications, then reads the bin, data and preference-kit paths from the
 * host profile and copies them into that handler. Unregister detaches the same handler instance.
 */
using Tech2020.AddIns;
using API2020Interface;

namespace PelvoLix
{
	public class ObtarioExp_IAddin : IMAddIn
	{
		protected ObtarioExp_App_Notifications m_appNotifycation = new ObtarioExp_App_Notifications();
		private string m_sBinPath;
		private string m_sDataPath;
		private string m_sPrefKitPath;
		// Register is called while 2020 is starting
		public override AddInRegisterStatus Register(IMHandlerAddIn handler /* handler provided by 2020 to gain access to 2020 facilities */)
		{
			// Registration is reported as active even when handler or its App is null, in which
			// case nothing is subscribed and the handler's paths stay unset.
			if (handler != null)
			{
				IMApp App = handler.App;
				if (App != null && Lcl_Init_Instance())
				{
					MNotificationParams param = new MNotificationParams();
					param.NotificationFilter.Set(NotificationId.ID_REGISTRATION_PHASE, true);
                                        param.NotificationFilter.Set(NotificationId.ID_460_BROKER_PO_SELECT, true);
					param.Target = m_appNotifycation;
					App.RegisterNotification(param);
						
					// The handler's export code reads DataPath from its own copy, so these
					// assignments have to come before any menu selection.
					m_sBinPath = App.GetProfileString("", "BinPath", "");	
					m_sDataPath = App.GetProfileString("", "DataPath", "");
					m_sPrefKitPath = App.GetProfileString("prf_user", "PrefKitPath", "");
                                        
					m_appNotifycation.m_sBinPath = m_sBinPath;
					m_appNotifycation.m_sDataPath = m_sDataPath;
					m_appNotifycation.m_sPrefKitPath = m_sPrefKitPath;
				}
			}
			return AddInRegisterStatus.REGISTERED_ACTIVE;
		}

		public override void Unregister()
		{
			IMApp App = Global.App;
			// Goes through Global.App rather than the handler given to Register, and removes the
			// instance subscribed there.
			App.UnregisterNotification(m_appNotifycation);
		}

		private bool Lcl_Init_Instance()
		{
			m_sBinPath = "";
			m_sDataPath = "";
			m_sPrefKitPath = "";
			return true;
		}
	}
}
