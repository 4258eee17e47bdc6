using UnityEngine;

/// <summary>
/// Data files downloaded after install. None are shipped, so LoadBinaryFile finds nothing and
/// returns null, and GameDatabase reads every table from Resources.
/// </summary>
public class AssetBundleManager : SingletonMonobehavior<AssetBundleManager> {

	public bool isInitialized { get; private set; }

	protected override void Awake() {
		base.Awake();
		isInitialized = true;
	}

	public byte[] LoadBinaryFile(string name) {
		return null;
	}
}
