/*
 * Contract for an element that holds a settable key and value.
 */
namespace Assets.Scripts.Extentions
{
	public interface IDictionaryElement<TKey, TValue>
	{
		TKey Key { get; set; }
		TValue Value { get; set; }
	}
}
