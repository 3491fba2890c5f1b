/// <summary>
/// Serializable list of key-value string pairs for localized text.
/// </summary>
[System.Serializable]
public class LocalizationData
{
	public LocalizationItem[] items;
}

[System.Serializable]
public class LocalizationItem
{
    public string key;
    public string value;
}
