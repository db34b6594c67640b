using UnityEngine;
using LOGIC;
using BRIREREL;
using COMMON;

public class SystemAccount : ISystem {

	/// <summary>
	/// All lifecycle hooks are empty.
	/// </summary>
	public void start()
	{}	

	public void stop()
	{}

	public void update()
	{
	}	
}
