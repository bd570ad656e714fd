namespace MPSBilling
{
	/// <summary>
	/// Read side of a collected entry: its value, its attributes and its named child entries.
	/// </summary>
	public interface IAssetInfo
	{
		string Value { get; }

		string getAttribute(string key);

		TrackedInfo getElement(string key);
	}
}
