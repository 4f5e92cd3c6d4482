/*
 * Scene entry for login: Awake returns to the boot scene if boot services are missing, and Run
 * starts the login command.
 */
using UnityEngine;
using AppSceneManagement;
using DIFramework;
using UnityEngine.SceneManagement;

namespace LoginCreate
{
	public class LoginCreateSceneStartup : MonoBehaviour, IAppSceneStartupItem
	{
		public void Awake()
		{
			DependencyContainer container = AppContext.Instance.DependencyContainer;

			// A missing CoRoutineRunner means boot has not run in this session.
			if(container.HasRegisteredInstance<CoRoutine.CoRoutineRunner>() == false)
				SceneManager.LoadScene(AppSceneConstants.BOOT);
		}

		public void Run()
		{
			new LoginCreate.Command.LoginAndLoadDependenciesCMD().Execute();
		}
	}
}
