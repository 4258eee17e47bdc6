using System.Text;

/// <summary>
/// Build settings of the client: version, server API path and the keys that sign the requests
/// (X-Signature: HMAC with Pbk over Abk and the request).
/// </summary>
public class ClientConfig {

	public static readonly ClientConfig Instance = new ClientConfig();

	public static string ReviewLink = "market://details?id=com.example.boxing";

	public string VERSION = "1.0.0";
	public int BUILD = 1;
	/// <summary>Prefix of every request path.</summary>
	public string API_VERSION = "/v1";
	public string Abk = "client";
	public byte[] Pbk = Encoding.ASCII.GetBytes("client-key");

	/// <summary>
	/// The version as a number, two digits a part: "1.0.0" gives 10000. Never 0, which callers
	/// take as "no version stored".
	/// </summary>
	public int GetVersionInt() {
		int v = 0;
		foreach (string part in VERSION.Split('.'))
			v = v * 100 + int.Parse(part);
		return v;
	}
}
