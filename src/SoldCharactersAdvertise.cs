/// <summary>
/// Badge counting sold and expired characters. It subscribes to the character manager's sales
/// changes during Start, refreshes only while enabled and active, and unsubscribes on destroy when
/// the manager still exists.
/// </summary>
public class SoldCharactersAdvertise : Notifications {

	#region Callbacks for monobehaviour
	protected override void OnStart() {
		Singleton<CharacterManager>.Instance.OnSalesChanges += OnSaleChanges;
	}

	private void OnDestroy() {
		if(Singleton<CharacterManager>.Instance != null)
			Singleton<CharacterManager>.Instance.OnSalesChanges -= OnSaleChanges;
	}
	#endregion

	private int _GetSalesCount() {
		return Singleton<CharacterManager>.Instance.Sales.SoldAndExpiredCount();
	}

	protected override int ActivateNote() {
		return _GetSalesCount();
	}

	private void OnSaleChanges() {
		if(enabled && gameObject.activeSelf)
			RefreshNote();
	}
}
