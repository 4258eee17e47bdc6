/// <summary>
/// Pairs an FbUserInfo with a selected flag that starts at the value of preselect.
/// </summary>
public class MultiFbSelectObject
{
	public FbUserInfo info;
	public bool selected;
	
	public MultiFbSelectObject( FbUserInfo userInfo, bool preselect ){
		this.info = userInfo;
		this.selected = preselect;
	}
}
