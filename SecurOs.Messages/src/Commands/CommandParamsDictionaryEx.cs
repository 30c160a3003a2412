/*
 * Adds lookups that check ContainsKey first, so an absent key returns a default without touching
 * the indexer. The second overload also returns the given default for a stored null or a failed
 * cast.
 */
using SecurOs.Messages.Messages.MessageCore;
namespace SecurOs.Messages.Messages.Commands
{
	public static class CommandParamsDictionaryEx
	{
		public static T ValueOrDefault<T>(this CommandParamsDictionary<string, object> map, string key)
		{
			if (map.ContainsKey(key))
				return CommandsHelper.GetParamValue<T>(map[key]);
			return default(T);
		}
		public static T ValueOrDefault<T>(this CommandParamsDictionary<string, object> map, string key, T defaultValue)
		{
			if (map.ContainsKey(key))
				return CommandsHelper.GetParamValue<T>(map[key], defaultValue);
			return defaultValue;
		}
	}
}
