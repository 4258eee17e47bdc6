/// <summary>
/// A toast popup: title and message are text keys (or texts for ad-hoc toasts), context is what
/// UIToast looks messages up by ("missions", "injuries", "trainings") and what a tap opens, and a
/// duration of 0 takes UIToast's default.
/// </summary>
public class ToastMessage : CSVImport
{
	public string context;
	public string title;
	public string message;
	public float duration;

	public ToastMessage()
	{
	}

	public ToastMessage(string title, string message, string context, float duration)
	{
		this.title = title;
		this.message = message;
		this.context = context;
		this.duration = duration;
	}

	public void FromCSV(CSVImporter importer)
	{
		context = importer.GetString("context");
		title = importer.GetString("title");
		message = importer.GetString("message");
		duration = importer.GetFloat("duration");
	}
}
