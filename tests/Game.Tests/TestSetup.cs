using Xunit;

// The engine stand-in's scene, clock and singletons are global: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestDatabase
{
	/// <summary>
	/// The game's tables, loaded as the boot loads them (the asset bundles first: there are none, so the
	/// tables come from Resources), once for as long as the database stays registered.
	/// </summary>
	public static GameDatabase Load()
	{
		if (Singleton<GameDatabase>.Instance == null)
		{
			if (SingletonMonobehavior<AssetBundleManager>.Instance == null)
				SingletonMonobehavior<AssetBundleManager>.CreateInstance();
			Singleton<GameDatabase>.CreateInstance();
			Singleton<GameDatabase>.Instance.Init();
			Singleton<GameDatabase>.Instance.Load();
		}
		return Singleton<GameDatabase>.Instance;
	}
}
