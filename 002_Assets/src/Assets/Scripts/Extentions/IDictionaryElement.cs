namespace Assets.Scripts.Extentions
{
	/// <summary>
	/// A key/value entry of a serialized data list (WeaponsData, SpellsData, FollowersData).
	/// </summary>
	public interface IDictionaryElement<TKey, TValue>
	{
		TKey Key { get; set; }
		TValue Value { get; set; }
	}
}
