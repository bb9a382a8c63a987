public class AIStudentManagerConstructor : IManagerConstructor
{
	private AIStudentManagerConstructor()
	{
	}

	/// <summary>
	/// Logging is set up first so later steps can report failures; the temp directory and native
	/// adapter exist before any manager is added.
	/// </summary>
	public void Init(string methodName, bool editor)
	{
		LogUtils.Init(new AIStudentLogAdapter());
		PathUtils.DirectoryCreate(PathUtils.TempPath, true);
		NativeInterface.SetAdapter(new AIStudentNativeAdapter());
		if (editor)
		{
			// Only the editor path calls Init on the method manager here.
			// It is added first, because Init finds the module's path through MethodManager.Singleton.
			ManagerCenter.Singleton.Add(new MethodManager(new AIStudentMethodAdapter(), methodName));
			MethodManager.Singleton.Init();
		}
		else
		{
			ManagerCenter.Singleton.Add(new MethodManager(new AIStudentMethodAdapter(), methodName));
		}
		ManagerCenter.Singleton.Add(new GameConfig());
		// The download manager needs GameConfig, which is added just before, because
		// DownloaderManagerLog reads its Version in its constructor.
		ManagerCenter.Singleton.Add(new DownLoadManager().Init(new DownloaderManagerLog()));
		ManagerCenter.Singleton.Add(new RAssetMap());
		ManagerCenter.Singleton.Add(new TimerManager());
		ManagerCenter.Singleton.Add(new VersionUpgradeManager());
		Loom.Initialize();
		// The HTTP cache folder is cleared on every start-up.
		PathUtils.DirectoryDelete(PathUtils.CombinePath(PathUtils.PersistentDataPath, "HTTPCache"), true);
	}
}
