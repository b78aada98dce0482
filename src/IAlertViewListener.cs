/// <summary>
/// Receives callbacks for an alert's positive and negative buttons, each with a string.
/// </summary>
public interface IAlertViewListener
{
	void onAlertButtonClicked(string s);

	void onAlertNegativeButtonClicked(string s);
}
