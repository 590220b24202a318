/*
 * Before running the base initialization, creates a new GameObject carrying a
 * FileUpdateController.
 */
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.Time;
using BubbleBirds5.Controller;
using BubbleBirds5.Model;
using BubbleBirds5.View.Helpers;
using UnityEngine;
using CalveVel.FileUpdater;
using CalveVel.Helpers.XSF;

namespace AppEngine.SceneInit.InitScene
{
	public sealed class InitSceneBootstrapper : LocalBootstrapperBase
	{
		public InitSceneBootstrapper()
		{ }

	    public override void Init()
	    {
            FileUpdateController fileUpdater = new GameObject("FileUpdater").AddComponent<FileUpdateController>();
            // The controller is given the file version manager taken from the XSF HTTP manager
            // singleton's file manager.
            fileUpdater.Init(PermanentSingleton<XSFHttpManager>.Instance.GetFileManager().GetFileVersionManager());
	        base.Init();
	    }
    }
}
