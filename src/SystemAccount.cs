using UnityEngine;
using LOGIC;
using BRIREREL;
using COMMON;
using UI;

public class SystemAccount : ISystem {

	/// <summary>
	/// Logs the user out of the app when the account service reports the token invalid: the
	/// account view closes and the logout is announced.
	/// </summary>
	public void start()
	{
		EventMachine.Register(CommonEventID.Event_Logic_TokenInvalid, OnTokenInvalid);
	}

	public void stop()
	{
		EventMachine.Unregister(CommonEventID.Event_Logic_TokenInvalid, OnTokenInvalid);
	}

	public void update()
	{
	}	

	void OnTokenInvalid(params object[] args)
	{
		if (UIViewRoot.Instance.ViewIsExist(ModuleType.MT_Account))
		{
			EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Account);
		}
		EventMachine.SendEvent(CommonEventID.Event_Logic_Logout);
	}
}
