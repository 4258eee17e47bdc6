using UnityEngine;

/// <summary>
/// A simple script to assign a cached custom snapshot to a texture component.
/// Currently this is au UITexture.
/// </summary>
public class BoxerSnapTexture : MonoBehaviour {
	private UITexture texture;
	private CharacterSnapshotManager.SnapshotData boxerSnap;
	private string currentCustomization;
	/// <summary>
	/// Until Start runs, texture is unassigned, so SetBoxer and SetPlaceholder only record state.
	/// </summary>
	private bool started = false;
	private bool checkForTextureUpdate = false;

	/// <summary>
	/// Whether to release reference to snapshot when this GameObject is disabled
	/// </summary>
	public bool releaseOnDisable = true;

	/// <summary>
	/// Assigns the snapshot for the boxer's customization.
	/// </summary>
	/// <param name="customization">Customization.</param>
	public void SetBoxer(string customization) {
		string oldCustomization = currentCustomization;
		currentCustomization = customization;

		if (!started) {
			// if we haven't started yet, don't execute custom code.
			// Start will get it later.
			// This allows setting to be called before hierarchy is active and Start is called.
			return;
		}

		// if the customization hasn't changed, don't flush and remake our custom texture
		// this allows several places to call this on bouts
		if (oldCustomization != customization || boxerSnap == null) {
			// The old snapshot is released only when the key differs, so repeated calls with the
			// same customization keep the cached picture.
			ReleaseTexture();
			RefreshCustomTexture();
		}
	}

	/// <summary>
	/// Sets as a placeholder, clearing the snapshot and material to the default placeholder.
	/// </summary>
	public void SetPlaceholder() {
		if (!started) {
			// if we haven't started yet, don't execute custom code.
			// Start will get it later.
			// This allows setting to be called before hierarchy is active and Start is called.
			return;
		}

		ReleaseTexture();

		if (CharacterSnapshotManager.Instance != null) {
			texture.material = CharacterSnapshotManager.Instance.faceMaterial;
		}
	}

	/// <summary>
	/// Releases reference to the custom texture.
	/// </summary>
	public void ReleaseTexture() {
		// because we might destruct the game object, we flush our pointers.
		// this way no missing references appear in the UI in case something else is looking.
		if (boxerSnap != null) {
			// Release by the key stored in the held snapshot, not by currentCustomization, because
			// SetBoxer overwrites that field before calling here.
			CharacterSnapshotManager.Instance.ReleaseSnapshot(boxerSnap.customization);
		} 
		// Clearing the field makes a second call a no-op, so OnDisable followed by OnDestroy
		// releases the snapshot only once.
		boxerSnap = null;
	}

	// Start is called before the first frame update
	void Start () {
		started = true;
		texture = GetComponent<UITexture>();
		if (currentCustomization != null) {
			RefreshCustomTexture();
		} else {
			if (CharacterSnapshotManager.Instance != null) {
				texture.material = CharacterSnapshotManager.Instance.faceMaterial;
			}
		}
	}

	// called when the object is disabled
	void OnDisable() {
		if (releaseOnDisable) {
			ReleaseTexture();
		}
	}

	// called when the object is destroyed
	void OnDestroy() {
		// do not remove this
		// this releases reference to the snapshot if this component is ripped out of a UI dynamically.
		ReleaseTexture();
	}

	void RefreshCustomTexture() {
		// update our custom texture.
		if (CharacterSnapshotManager.Instance != null) {
			boxerSnap = CharacterSnapshotManager.Instance.GetSnapshot(currentCustomization);
			if (boxerSnap != null) {
				// Only a snapshot that is not yet ready needs the one-time MarkAsChanged in
				// Update.
				checkForTextureUpdate = !boxerSnap.ready;
				texture.material = boxerSnap.faceMaterial;
			} else {
				// should never happen
				checkForTextureUpdate = false;
			}
		} else {
			// Should never happen
		}
	}

	void Update() {
		// boxerSnap is rechecked because ReleaseTexture can clear it while the flag is still set.
		if (checkForTextureUpdate && boxerSnap != null && boxerSnap.ready) {
			// We need to refresh the texture to inform NGUI there is new stuff in there.
			// This only affects the first time the texture is assigned (since it isn't yet rendered.)
			texture.MarkAsChanged();
			// force it off, so we don't do it more than once per load.
			checkForTextureUpdate = false;
		}
	}
}
